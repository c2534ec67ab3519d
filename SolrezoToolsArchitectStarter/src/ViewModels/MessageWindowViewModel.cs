/*
 * Holds the data for a message dialog: the message type, the buttons, a title and a message. When
 * title or message is null, fallback text is used instead.
 */
using Solrezo.Tools.ArchitectStarter.Models;

namespace Solrezo.Tools.ArchitectStarter.ViewModels;

public class MessageWindowViewModel : ViewModelBase
{
  /// <summary>
  /// Builds an Information dialog with fixed sample text and the Ok button.
  /// </summary>
  public MessageWindowViewModel()
      : this(MessageType.Information, "Test", "Hello world")
  {
  }

  public MessageWindowViewModel(MessageType type, String? title = null, String? message = null)
      : this(type, MessageBoxButtons.Ok, title, message)
  {
  }

  public MessageWindowViewModel(MessageType type, MessageBoxButtons buttons, String? title = null,
      String? message = null)
  {
    Type = type;
    // If no title is given, the type's name is used, so Information gives "Information".
    Title = title ?? type.ToString();
    Message = message ?? "";
    Buttons = buttons;
  }

  public MessageType Type { get; }

  public MessageBoxButtons Buttons { get; }

  public String Title { get; set; }

  public String Message { get; set; }
}
