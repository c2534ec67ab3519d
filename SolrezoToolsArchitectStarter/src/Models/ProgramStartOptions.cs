/*
 * Options read by the CommandLine library: -c/--command takes optional text that defaults to null,
 * and -d/--debug is a flag that defaults to false.
 */
using CommandLine;

namespace Solrezo.Tools.ArchitectStarter.Models;

/// <summary>
/// Command line startup options.
/// </summary>
class ProgramStartOptions
{
    [Option('c', "command", Required = false, HelpText = "Command", Default = (string)null)]
    public string Command { get; set; }

    [Option('d', "debug", Required = false, HelpText = "Debug", Default = false)]
    public bool Debug { get; set; }
}
