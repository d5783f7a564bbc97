namespace StatePatternAdorner
{
  using Microsoft.VisualStudio.Text.Editor;
  using Microsoft.VisualStudio.Utilities;
  using System.ComponentModel.Composition;

  /// <summary>
  /// MEF creates this listener for every document view whose content type derives from "text", so
  /// the marker check runs in any text file.
  /// </summary>
  [Export(typeof(IWpfTextViewCreationListener))]
  [ContentType("text")]
  [TextViewRole(PredefinedTextViewRoles.Document)]
  internal sealed class PurpleBoxAdornmentFactory : IWpfTextViewCreationListener
  {
    // Disable "Field is never assigned to..." and "Field is never used" compiler's warnings. Justification: the field is used by MEF.
#pragma warning disable 649, 169

    /// <summary>
    /// Defines the adornment layer that holds the state model selection button.
    /// </summary>
    [Export(typeof(AdornmentLayerDefinition))]
    [Name("StatePatternAdorner")]
    [Order(After = PredefinedAdornmentLayers.Caret)]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    public AdornmentLayerDefinition editorAdornmentLayer;

#pragma warning restore 649, 169

    /// <summary>
    /// Instantiates a StatePatternAdorner manager when a textView is created.
    /// </summary>
    /// <param name="textView">The <see cref="IWpfTextView"/> upon which the adornment should be placed.</param>
    public void TextViewCreated(IWpfTextView textView)
    {
      // The instance is kept alive only by the event handlers it registers on the view.
      new StatePatternAdorner(textView);
    }
  }
}
