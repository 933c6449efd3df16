// Stand-in for the main app's asset manifest types and serializer (not the app's code; global types of the app).
// A manifest (ABMD5.bytes) is stored in the plainest form the serializer reads: UTF-8 JSON of these classes.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;

public class ABMD5
{
    public string BundleVersion { get; set; }
    public int BundleVersionCode { get; set; }
    public bool SilenceFix { get; set; }
    public List<ABMD5Base> ABMD5FileList { get; set; } = new List<ABMD5Base>();
    public List<ABMD5Module> ModuleABMD5List { get; set; } = new List<ABMD5Module>();
}

/// <summary>One file of a manifest; Size is in KB.</summary>
public class ABMD5Base
{
    public string Name { get; set; }
    public string RelativePath { get; set; }
    public string MD5 { get; set; }
    public float Size { get; set; }
}

/// <summary>A sub-package (game module) entry; Exist, HasFix and Forbid are worked out at run time.</summary>
public class ABMD5Module
{
    public string ModuleName { get; set; }
    public string FullModule { get; set; }
    public int GameType { get; set; }
    public string GameAnimeName { get; set; }
    public string PlayAnimeName { get; set; } = "play";
    public bool IsGameModule { get; set; }
    public bool IsEnable { get; set; } = true;
    public bool IsPackage { get; set; }
    public int Priority { get; set; }
    public int MinVersionCode { get; set; }
    public bool Exist { get; set; }
    public bool HasFix { get; set; }
    public bool Forbid { get; set; }
}

public static class BinarySerializeOpt
{
    public static T BinaryDeserilize<T>(string path) where T : class => BinaryDeserilizeSteam<T>(File.ReadAllBytes(path));
    public static T BinaryDeserilizeSteam<T>(byte[] bytes) where T : class => JsonSerializer.Deserialize<T>(bytes);
    public static byte[] BinarySerialize<T>(T value) => JsonSerializer.SerializeToUtf8Bytes(value, new JsonSerializerOptions { WriteIndented = true });
}

public static class MD5Manager
{
    /// <summary>Lower-case hex MD5 of the file's bytes.</summary>
    public static string BuildFileMd5(string path)
    {
        using (var md5 = MD5.Create())
        using (var stream = File.OpenRead(path))
            return System.Convert.ToHexString(md5.ComputeHash(stream)).ToLowerInvariant();
    }
}
