using System.Collections.Generic;
using System.IO;

namespace Utilities
{
    /// <summary>A document that an SPForm's field values are written into (e.g. a fillable PDF).</summary>
    public interface IFormDestination
    {
        IReadOnlyCollection<(string Name, string UserName)> Fields { get; }

        bool HasField(string name);

        object GetValue(string name);

        void SetValue(string name, object value);

        byte[] Save();

        void Save(Stream stream);
    }
}
