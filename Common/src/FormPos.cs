using System;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// for Forms that must appear always on the same position
    /// </summary>
    public class FormPos
    {
        private FormPos()
        {
        }

        public static void Load(ref Form form, string configFileName)
        {
            //** set window state to normal to handle the case that the form
            //** can not be loaded from config file, loads maximized form
            //** and saves it's position -- so the form won't restored correctly ;-)
            FormWindowState loadedFormState = FormWindowState.Normal;

            // try restoring the last position
            try
            {
                // Load Normalsize-Position
                int nTop = 0;
                int.TryParse(Settings.GetSetting(configFileName, form.Name, "Top", "-1"), out nTop);
                int nLeft = 0;
                int.TryParse(Settings.GetSetting(configFileName, form.Name, "Left", "-1"), out nLeft);
                int nHeight = 0;
                int.TryParse(Settings.GetSetting(configFileName, form.Name, "Height", "-1"), out nHeight);
                int nWidth = 0;
                int.TryParse(Settings.GetSetting(configFileName, form.Name, "Width", "-1"), out nWidth);

                int maxScreenHeight = 0;
                int maxScreenWidth = 0;
                foreach (var s in Screen.AllScreens)
                {
                    maxScreenHeight += s.Bounds.Height;
                    maxScreenWidth += s.Bounds.Width;
                }

                // set the Top-Coordinate
                if (nTop >= 0 & nTop < maxScreenHeight)
                {
                    form.Top = nTop;
                }
                // set the Left-Coordinate
                if (nLeft >= 0 & nLeft < maxScreenWidth)
                {
                    form.Left = nLeft;
                }

                // don't set width or height when the dialog is not resizable
                if (form.FormBorderStyle == FormBorderStyle.Sizable ||
                    form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    // set the Form-Height
                    if (nHeight > 0 & form.Top + nHeight <= maxScreenHeight)
                    {
                        form.Height = nHeight;
                    }
                    // set the Form-Width
                    if (nWidth > 0 & form.Left + nWidth <= maxScreenWidth)
                    {
                        form.Width = nWidth;
                    }
                }
            }
            catch (Exception) // something went wrong, so take default
            {
            }

            try
            {
                // set the window state
                if (Settings.GetSetting(configFileName, form.Name, "WindowState") ==
                    FormWindowState.Maximized.ToString())
                {
                    loadedFormState = FormWindowState.Maximized;
                }
            }
            catch (Exception) // something went wrong, so take default
            {
                loadedFormState = FormWindowState.Normal;
            }
            finally
            {
                form.WindowState = loadedFormState;
            }
        }

        public static void Save(Form form, string configFileName)
        {
            // save the current position and windows-state into the ini-file

            try
            {
                // Save Windowstate
                Settings.SaveSetting(configFileName, form.Name, "WindowState", form.WindowState.ToString());

                // set the size-variables depending by the current window-state
                if (form.WindowState == FormWindowState.Normal)
                {
                    // Save normal-Position/size
                    Settings.SaveSetting(configFileName, form.Name, "Top", form.Top.ToString());
                    Settings.SaveSetting(configFileName, form.Name, "Left", form.Left.ToString());
                    Settings.SaveSetting(configFileName, form.Name, "Height", form.Height.ToString());
                    Settings.SaveSetting(configFileName, form.Name, "Width", form.Width.ToString());
                }
                else
                {
                    // Save restored position/size
                    Settings.SaveSetting(configFileName, form.Name, "Top", form.RestoreBounds.Top.ToString());
                    Settings.SaveSetting(configFileName, form.Name, "Left", form.RestoreBounds.Left.ToString());
                    Settings.SaveSetting(configFileName, form.Name, "Height", form.RestoreBounds.Height.ToString());
                    Settings.SaveSetting(configFileName, form.Name, "Width", form.RestoreBounds.Width.ToString());
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
