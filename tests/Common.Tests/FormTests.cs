/*
 * Tests FormControls against a real shown form, checking which controls and menu items get
 * disabled, that only those are restored, and that the static callbacks and wait cursor follow.
 * GuiResponse is tested with all callbacks present and with none. The FormControls callbacks and
 * UseWaitCursor are static, so the test unregisters its callbacks before leaving.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// FormControls (under Xvfb) and GuiResponse.
    /// </summary>
    public class FormTests
    {
        [Fact]
        public void FormControlsDisablesAndRestoresOnlyWhatItChanged()
        {
            // IsBatchMode is static and shared, so the test sets it explicitly.
            CAXGlobal.IsBatchMode = false;
            var ok = new Button { Name = "btnOk" };
            var cancel = new Button { Name = "btnCancel" };
            var wasDisabled = new CheckBox { Name = "chkOff", Enabled = false };
            var inPanel = new TextBox { Name = "txtInPanel" };
            var panel = new Panel { Name = "pnl" };
            panel.Controls.Add(inPanel);
            var label = new Label { Name = "lbl" };
            var open = new MenuItem("Open");
            var exit = new MenuItem("Exit");
            var file = new MenuItem("File", new[] { open, exit });
            using (var form = new Form { Menu = new MainMenu(new[] { file }) })
            {
                form.Controls.AddRange(new Control[] { ok, cancel, wasDisabled, panel, label });
                form.Show();
                var changes = new List<string>();
                FormControls.ChangeControlCallback onControl = (c, enabled) => changes.Add(c.Name + "=" + enabled);
                FormControls.ChangeMenuItemCallback onMenu = (m, enabled) => changes.Add(m.Text + "=" + enabled);
                FormControls.RegisterDelegate(onControl);
                FormControls.RegisterDelegate(onMenu);
                var controls = new FormControls(form);

                controls.Enabled(false);
                // The test expects the OK button and the text box inside the panel to be disabled.
                // The Cancel button, the panel itself and the label keep Enabled.
                Assert.Equal(new[] { false, true, true, false, true }, new[] { ok.Enabled, cancel.Enabled, panel.Enabled, inPanel.Enabled, label.Enabled });
                // Only the Open item is expected to go off; Exit and the top-level File item stay
                // enabled.
                Assert.Equal(new[] { false, true, true }, new[] { open.Enabled, exit.Enabled, file.Enabled });
                Assert.True(FormControls.UseWaitCursor);

                controls.Enabled(true);
                // The check box was already disabled before, so restoring leaves it disabled.
                Assert.Equal(new[] { true, true, false }, new[] { ok.Enabled, inPanel.Enabled, wasDisabled.Enabled });
                Assert.True(open.Enabled);
                Assert.False(FormControls.UseWaitCursor);
                // Callbacks fire only for what actually changed: controls before menu items, first
                // on disabling, then on restoring.
                Assert.Equal(new[] { "btnOk=False", "txtInPanel=False", "Open=False", "btnOk=True", "txtInPanel=True", "Open=True" }, changes);

                controls.Enabled(false);
                // Ignored after it was disabled, so the OK button is left disabled when the rest
                // is restored.
                controls.IgnoreControl(ok);
                controls.Enabled(true);
                Assert.False(ok.Enabled);
                Assert.True(inPanel.Enabled);
                // Clears the static callbacks so they do not fire in other tests.
                FormControls.UnregisterDelegate();
            }
        }

        [Fact]
        public void GuiResponseReachesEachCallbackAndSkipsMissingOnes()
        {
            var calls = new List<string>();
            var styled = new ManualResetEvent(false);
            // The arguments are, in order, the maximum, step, style and status-text callbacks.
            var response = new GuiResponse(max => calls.Add("max " + max), () => calls.Add("step"),
                style => { calls.Add("style " + style); styled.Set(); }, text => calls.Add(text));

            response.InitProgress(10);
            response.SetProgress();
            response.SetStatusText("working");
            response.SetProgressStyle(ProgressBarStyle.Marquee);
            // The style callback signals the event, and the test waits up to five seconds for it
            // before checking the order of calls.
            Assert.True(styled.WaitOne(5000));
            Assert.Equal(new[] { "max 10", "step", "working", "style Marquee" }, calls);

            // With callbacks left null, each call must do nothing rather than throw.
            var empty = new GuiResponse(null, null, null);
            empty.InitProgress(1);
            empty.SetProgress();
            empty.SetProgressStyle(ProgressBarStyle.Blocks);
            empty.SetStatusText("nobody listens");
        }
    }
}
