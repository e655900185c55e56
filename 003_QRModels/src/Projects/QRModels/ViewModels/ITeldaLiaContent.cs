using QRTypes;

namespace ObvoRio.ViewModels
{
    /// <summary>A reply being written to an Ask Taltevo query.</summary>
    public interface ITeldaLiaContent
    {
        string Reply { get; }
        DataFormat ReplyFormat { get; }
        string FormattedReply { get; }
    }
}
