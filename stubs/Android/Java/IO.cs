// Stands in for Java.IO.File and Java.IO.FileWriter (Mono.Android). DataInputStream and
// DataOutputStream are in Devices/.
namespace Java.IO
{
    /// <summary>java.io.File: a path on the host's disk.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>java.io.FileWriter: named by an alias in DryBlockFragment; nothing calls it.</summary>
    public class FileWriter : Java.Lang.Object
    {
    }
}
