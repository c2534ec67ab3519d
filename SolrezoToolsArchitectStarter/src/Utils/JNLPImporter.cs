/*
 * Turns JNLP launch files into Favorite entries. Import yields favorites lazily, so each file is
 * read only when the sequence is enumerated, and files that ImportJNLP rejects are skipped: a root
 * element other than jnlp, no codebase attribute, or a codebase that does not split into exactly
 * five segments. ImportJNLP takes the model name from the codebase, scans the rest of the document
 * for the heap size and the launch arguments, and then resolves the application server, architect
 * version and account through MetaDataHelper and AccountHelper.
 */
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using System.IO;
using System.Xml;

namespace Solrezo.Tools.ArchitectStarter.Utils;

internal class JNLPImporter
{
    internal static IEnumerable<Favorite> Import(IEnumerable<string> fileNames)
    {
        foreach (var file in fileNames)
        {
            var favorite = ImportJNLP(file);
            if (favorite != null)
                yield return favorite;
        }
    }

    private static Favorite? ImportJNLP(string file)
    {
        using var reader = XmlReader.Create(file);
        reader.MoveToContent();
        if (reader.LocalName != "jnlp")
            return null;

        var codebase = reader.GetAttribute("codebase");
        if (codebase is null)
            return null;

        string? model = null;
        var codebaseParts = codebase.Split("/", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (codebaseParts.Length == 5)
            model = codebaseParts[3];
        if (model is null)
            return null;

        var memoryLimit = 0.0;
        string? generator = null;
        string? applicationServerUrl = null;
        string? username = null;
        string? password = null;
        bool debugEnabled = false;
        while (reader.Read())
        {
            switch (reader.LocalName)
            {
                case "j2se":
                    var memoryLimitString = reader.GetAttribute("max-heap-size");
                    // Only a value ending in lowercase m is read, so "512m" gives 512 / 1024 =
                    // 0.5; any other form leaves the limit at 0.
                    if (memoryLimitString is not null && memoryLimitString.EndsWith("m"))
                    {
                        memoryLimitString = memoryLimitString.TrimEnd('m');
                        if (double.TryParse(memoryLimitString, out var megabytes))
                        {
                            memoryLimit = megabytes / 1024;
                        }
                    }
                    break;
                case "argument" when reader.NodeType == XmlNodeType.Element:
                    // Steps onto the text inside the argument element. For options that take a
                    // value, ReadToFollowing moves to the next argument element and its text
                    // becomes that value, while -d is a flag on its own.
                    reader.Read();
                    switch (reader.Value)
                    {
                        case "-gen":
                            reader.ReadToFollowing("argument");
                            reader.Read();
                            generator = reader.Value;
                            break;
                        case "-d":
                            debugEnabled = true;
                            break;
                        case "-appWebService":
                            reader.ReadToFollowing("argument");
                            reader.Read();
                            applicationServerUrl = reader.Value;
                            break;
                        case "-u":
                            reader.ReadToFollowing("argument");
                            reader.Read();
                            username = reader.Value;
                            break;
                        case "-p":
                            reader.ReadToFollowing("argument");
                            reader.Read();
                            password = reader.Value;
                            break;
                    }
                    break;
            }
        }

        var favorite = new Favorite
        {
            Uuid = Guid.NewGuid(),
            Name = Path.GetFileNameWithoutExtension(file),
            DebugMode = debugEnabled,
            Generator = generator,
            MemoryLimit = memoryLimit,
            ApplicationServer = MetaDataHelper.GetApplicationServerByUrl(applicationServerUrl),
            ArchitectVersion = MetaDataHelper.GetArchitectVersionByName(model),
            JavaRuntime = JavaRuntime.UseDefaultFromArchitectVersion
        };
        Account? account = null;
        if (!string.IsNullOrEmpty(username))
        {
            // A given password is stored with the account; without one, the password is asked for
            // each time. The lookup is retried without a password before a new account is created.
            var passwordMode = password is null ? PasswordMode.AskEveryTime : PasswordMode.Store;
            account = AccountHelper.Find(username, password, passwordMode);
            // Not found an account with username / password, let's now try without given password
            if (account == null && password is not null)
                account = AccountHelper.Find(username, null, PasswordMode.AskEveryTime);
            // Still not? Then let's create one
            if (account == null)
                account = AccountHelper.CreateAccount(username, password, passwordMode);
        }
        // Auto login and the last used time are set only when a username led to an account.
        if (account is not null)
        {
            favorite.Account = account;
            favorite.AutoLogin = true;
            favorite.LastUsed = DateTime.Now;
        }
        return favorite;
    }
}
