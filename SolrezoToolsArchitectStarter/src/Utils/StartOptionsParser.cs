/*
 * Turns a solrezo-architect URL into ArchitectStartOptions. The host becomes the constructor
 * argument, trailing path numbers give the model and revision, and recognised query keys set the
 * remaining options, while unknown keys are ignored. The Uri constructor throws on text that is
 * not an absolute URI instead of returning an error.
 */
using Solrezo.Tools.ArchitectStarter.Models;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Web;

namespace Solrezo.Tools.ArchitectStarter.Utils;

/// <summary>
/// Parses the command line arguments to a <see cref="ArchitectStartOptions"/> class
/// </summary>
internal class StartOptionsParser
{
    internal const string Scheme = "solrezo-architect";
    /// <summary>
    /// Matches the end of the path: "/123/4" gives model 123 and revision 4, and "/123" gives model
    /// 123 with no revision. A path without trailing digits leaves both null.
    /// </summary>
    private static readonly Regex ModelRevRegex = new("/(?<modelnumber>\\d+)(?:/(?<modelrevision>\\d+))?$");

    internal static bool TryParse(string url, out ArchitectStartOptions? options, out string? error)
    {
        Uri uri = new(url);
        options = null;

        // Scheme check
        if (uri.Scheme != Scheme)
        {
            error = $"'{uri.Scheme}' is an invalid scheme. Only scheme '{Scheme}' is supported";
            return false;
        }

        // Model and revision
        var m = ModelRevRegex.Match(uri.LocalPath);
        int? model = null;
        int? rev = null;
        if (m.Success)
        {
            model = int.Parse(m.Groups["modelnumber"].Value);
            var revStr = m.Groups["modelrevision"].Value;
            if (!string.IsNullOrEmpty(revStr))
                rev = int.Parse(revStr);
        }

        options = new ArchitectStartOptions(uri.Host)
        {
            ModelNumber = model,
            ModelRevision = rev
        };

        NameValueCollection qs = HttpUtility.ParseQueryString(uri.Query ?? "");
        // The readonly and readwrite keys count by the key alone, whatever value follows. The
        // comparewith and favorite options stay unset when their value does not parse.
        foreach (string? key in qs)
        {
            switch (key)
            {
                case "comparewith":
                    if (int.TryParse(qs[key], out var comp))
                        options.CompareRevision = comp;
                    break;
                case "readonly":
                    options.ReadOnly = true;
                    break;
                case "readwrite":
                    options.ReadWrite = true;
                    break;
                case "username":
                    options.UserName = qs[key]!;
                    break;
                case "version":
                    options.Version = qs[key]!;
                    break;
                case "favorite":
                    if (Guid.TryParse(qs[key], out var favorite))
                        options.Favorite = favorite;
                    break;
            }
        }

        error = null;
        return true;
    }
}
