/*
 * Stores, reads and deletes account passwords through secret-tool, reports usable memory from
 * /proc/meminfo and writes desktop launchers. All three password methods go through SecretTool and
 * name a secret by the same attribute and account Uuid.
 */
using System.Diagnostics;
using Solrezo.Tools.ArchitectStarter.Updater;

namespace Solrezo.Tools.ArchitectStarter.OS;

/// <summary>
/// The OS tools of this platform (Linux): passwords in the Secret Service through secret-tool,
/// memory from /proc/meminfo, shortcuts as .desktop files.
/// </summary>
internal class OSTools : IOSTools
{
    internal static IOSTools Current { get; } = new OSTools();

    /// <summary>
    /// Paired with the Uuid in every call, so store, lookup and clear reach the same secret.
    /// </summary>
    private const string Attribute = "ixnonor-account";

    public void SavePassword(Guid accountId, string userName, string password)
    {
        // The password goes in on standard input, not on the command line.
        SecretTool(password, "store", "--label", $"{BuildMetadata.Product} {userName}", Attribute, accountId.ToString());
    }

    public string GetPassword(Guid accountId)
    {
        return SecretTool(null, "lookup", Attribute, accountId.ToString());
    }

    public bool DeletePassword(Guid accountId)
    {
        // A non-zero exit code from secret-tool makes SecretTool return null, which becomes false
        // here.
        return SecretTool(null, "clear", Attribute, accountId.ToString()) != null;
    }

    /// <summary>
    /// Runs secret-tool with <paramref name="input"/> on its standard input; its output, or null
    /// when it fails.
    /// </summary>
    private static string? SecretTool(string? input, params string[] arguments)
    {
        ProcessStartInfo psi = new("secret-tool", arguments)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        using Process process = Process.Start(psi)!;
        process.StandardInput.Write(input ?? "");
        // Closing the input signals its end, so secret-tool does not wait for more.
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return process.ExitCode == 0 ? output : null;
    }

    public int GetMaximumUsableMemory()
    {
        // MemTotal is given in kB.
        string? memTotal = File.ReadLines("/proc/meminfo").FirstOrDefault(l => l.StartsWith("MemTotal:"));
        long kb = long.Parse(memTotal!.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]);
        // Result is in MB: kB is divided by 1024 first (integer division), then 90% is kept;
        // MemTotal 16384000 kB gives 16000 MB, then 14400.
        return (int)(kb / 1024 * 0.9);
    }

    public void CreateDesktopShortcut(string name, string url)
    {
        string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.Create);
        string path = Path.Combine(desktop, name + ".desktop");
        File.WriteAllLines(path, [
            "[Desktop Entry]",
            "Type=Application",
            $"Name={name}",
            $"Exec=\"{Environment.ProcessPath}\" -c \"{url}\"",
            "Terminal=false"
        ]);
        // Adds the owner's execute bit, keeping the other mode bits.
        File.SetUnixFileMode(path, File.GetUnixFileMode(path) | UnixFileMode.UserExecute);
    }
}
