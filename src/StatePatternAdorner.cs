namespace StatePatternAdorner
{
  using System;
  using System.Windows;
  using System.Windows.Controls;

  using Microsoft.VisualStudio.Text;
  using Microsoft.VisualStudio.Text.Editor;
  using Microsoft.VisualStudio.Text.Formatting;
  using Microsoft.Win32;

  /// <summary>
  /// StatePatternAdorner shows a button for selecting the state model file when the view contains the state model marker.
  /// </summary>
  internal class StatePatternAdorner
  {
    private UIElement _adornerContent;
    private IWpfTextView _view;
    private IAdornmentLayer _adornmentLayer;

    public StatePatternAdorner(IWpfTextView view)
    {
      _view = view;
      _adornmentLayer = view.GetAdornmentLayer("StatePatternAdorner");
      _adornerContent = CreateAdornerContent();
      _view.ViewportHeightChanged += (s, e) => { onSizeChange(); };
      _view.ViewportWidthChanged += (s, e) => { onSizeChange(); };
    }
  
    public void onSizeChange()
    {
      // Clears the old button before re-adding it, so a resize never shows two copies.
      _adornmentLayer.RemoveAllAdornments();
      DisplayAdornerIfRequired();
    }

    private UIElement CreateAdornerContent()
    {
      Button ret = new Button();
      ret.Content = "Select State Model";
      ret.Click += (s, e) =>
        {
          // A cancelled dialog gives the empty string, which leaves the quoted value as it is.
          string path = GetStateModelPath();
          if (path.Length > 0)
          {
            SetStateModelPath(path);
          }
        };
      ret.Width = 200;
      ret.Height = 30;
      return ret;
    }

    /// <summary>
    /// Adds the state model button to the view when the text contains the state model marker.
    /// </summary>
    private void DisplayAdornerIfRequired()
    {
      string content = GetCurrentContent();
      // The whole buffer is read on every viewport size change; no button appears until the
      // viewport is resized.
      if (content.Contains("StatePatternModeler_StatesFile"))
      {
        PlaceContentOnAdorner();
        this._adornmentLayer.AddAdornment(
          AdornmentPositioningBehavior.ViewportRelative,
          null,
          null,
          _adornerContent,
          null);
      }
    }

    /// <summary>
    /// Place our own adornments relative to the view - 20px in from the right, and 20 from the top.
    /// </summary>
    private void PlaceContentOnAdorner()
    {
      // 220 is the 200px button width plus a 20px right margin.
      Canvas.SetLeft(_adornerContent, _view.ViewportRight - 220);
      Canvas.SetTop(_adornerContent, _view.ViewportTop + 20);
    }

    private string GetCurrentContent()
    {
      return this._view.TextBuffer.CurrentSnapshot.GetText();
    }

    private void WriteContent(int start, int end, string text)
    {
      // Span takes start and length, so end is exclusive; the quotes themselves stay.
      Span span = new Span(start, end - start);
      this._view.TextBuffer.Replace(span, text);      
    }

    private string GetStateModelPath()
    {
      OpenFileDialog fileDialog = new OpenFileDialog();
      fileDialog.Filter = "State Model|*.modelproj";
      // ShowDialog returns bool?, so a cancelled or closed dialog (false or null) yields an empty
      // path.
      if (true == fileDialog.ShowDialog())
      {
        return fileDialog.FileName;
      }
      return string.Empty;
    }

    private void SetStateModelPath(string path)
    {
      string content = GetCurrentContent();
      int idxOfTag = content.IndexOf("StatePatternModeler_StatesFile");
      // The marker may have been removed since the button was shown.
      if (idxOfTag < 0)
      {
        return;
      }
      // Starts one past the first quote after the marker.
      int startIdx = content.IndexOf("\"", idxOfTag) + 1;
      int endIdx = content.IndexOf("\"", startIdx);
      // Without a pair of quotes after the marker there is no value to replace.
      if (startIdx == 0 || endIdx < 0)
      {
        return;
      }
      WriteContent(startIdx, endIdx, path);
    }
  }
}
