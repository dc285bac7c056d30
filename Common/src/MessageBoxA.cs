using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Message box that hands each shown text and exception to its registered callbacks (the log,
    /// as CAXGlobal registers it) before it shows them. In batch mode nothing is shown.
    /// </summary>
    public class MessageBoxA
    {
        public delegate void TextCallback(string text);

        public delegate void ExCallback(Exception ex);

        private readonly List<TextCallback> _textCallbacks = new List<TextCallback>();
        private readonly List<ExCallback> _exCallbacks = new List<ExCallback>();

        public void RegisterDelegate(TextCallback toRegisterDelegate)
        {
            if (!_textCallbacks.Contains(toRegisterDelegate))
            {
                // add delegate if not already in collection!
                _textCallbacks.Add(toRegisterDelegate);
            }
        }

        public void RegisterDelegate(ExCallback toRegisterDelegate)
        {
            if (!_exCallbacks.Contains(toRegisterDelegate))
            {
                _exCallbacks.Add(toRegisterDelegate);
            }
        }

        public DialogResult Show(string text)
        {
            foreach (var callback in _textCallbacks.ToArray())
            {
                callback(text);
            }
            if (CAXGlobal.IsBatchMode) return DialogResult.None;
            return MessageBox.Show(text, CAXGlobal.Instance.GetProductName());
        }

        public DialogResult Show(Exception ex)
        {
            foreach (var callback in _exCallbacks.ToArray())
            {
                callback(ex);
            }
            if (CAXGlobal.IsBatchMode) return DialogResult.None;
            return MessageBox.Show(ex.Message, CAXGlobal.Instance.GetProductName());
        }
    }
}
