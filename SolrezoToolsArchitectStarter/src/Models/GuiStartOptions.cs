/*
 * Options read by the CommandLine library: -m/--mainwindow is a flag that defaults to false, and
 * -e/--error is text that defaults to null.
 */
using CommandLine;

namespace Solrezo.Tools.ArchitectStarter.Models;

/// <summary>
/// Command line startup options.
/// </summary>
class GuiStartOptions
{
    [Option('m', "mainwindow", Required = false, HelpText = "Start main window", Default = false)]
    public bool StartMainWindow { get; set; }

    [Option('e', "error", Required = false, HelpText = "Start main window", Default = (string)null)]
    public string Error { get; set; }
}
