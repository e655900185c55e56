using Serilog;

namespace QRMobile.Infrastructure
{
	/// <summary>
	/// Callers must keep using the returned configuration, since it may differ from the one passed
	/// in.
	/// </summary>
	public interface ISeriLogConfig
	{
		/// <summary>
		/// Takes an existing Serilog Logger Configuration and passes it down to platform specific code that can adjust the configuration and then return it
		/// </summary>
		LoggerConfiguration Configure(LoggerConfiguration config);
	}
}
