using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// Class for toggling the enabled property on all of the Form and all children on
/// the passed Form.
/// It will not toggle any enabled properties that are false. It will also keep track
/// of those items so when the property is toggled back those items will remain false.
/// ie. item was false when object is created, then it will be set to false
/// Some commands will cause the controls on the form to become re-enabled. If that
/// happens the class will not recognize the change since it is of type Object.
/// This behavior causes the item to temporarily become enabled.
/// </summary>
namespace Common {
    //---------------------------------------------------------------------------------------------
    public class FormControls {
        //---------------------------------------------------------------------------------------------
        public delegate void ChangeControlCallback(Control control, bool enabled);

        public delegate void ChangeMenuItemCallback(MenuItem menuItem, bool enabled);

        //---------------------------------------------------------------------------------------------
        private delegate void ChangeControlsCallback(Control.ControlCollection controls,
                                                           bool enabled, bool force);

        //---------------------------------------------------------------------------------------------
        private delegate void ChangeMenuItemsCallback(Menu.MenuItemCollection menuItems,
                                                            bool enabled, bool force);

        //------------------------------------------------------------------------------------------------
        // contains delegates to execute when the enabled/disabled state of a control or menuitem changes
        private static readonly ArrayList _delegatesCollection = new ArrayList();
        //---------------------------------------------------------------------------------------------
        private readonly ArrayList _controlsCollection;
        private readonly ArrayList _formsCollection;

        //---------------------------------------------------------------------------------------------
        public FormControls(params Form[] formsCollection) {
            _controlsCollection = new ArrayList();

            _formsCollection = new ArrayList();
            if (CAXGlobal.IsBatchMode) {
                // do nothing!
            } else {
                _formsCollection.AddRange(formsCollection);
                if (_formsCollection.Count == 0) {
                    // no forms have been added, so add all forms...
                    foreach (Form form in Application.OpenForms) {
                        if (form.Visible) {
                            _formsCollection.Add(form);
                        }
                    }
                }
            }
        }

        //---------------------------------------------------------------------------------------------
        public static bool UseWaitCursor {
            get => Application.UseWaitCursor;
            set {
                if (CAXGlobal.IsBatchMode) {
                    // do nothing!
                } else {
                    Application.UseWaitCursor = value;
                    // immediately change the cursor!
                    Application.DoEvents();
                }
            }
        }

        //---------------------------------------------------------------------------------------------
        public void IgnoreControl(object toIgnoreControl) {
            try {
                _controlsCollection.Remove(toIgnoreControl);
            } catch (Exception) {
            }
        }

        //---------------------------------------------------------------------------------------------
        public void Enabled(bool value) {
            Enabled(value, false);

            Application.DoEvents();
        }

        //---------------------------------------------------------------------------------------------
        public void Enabled(bool value, bool force) {
            // First clear the collection
            if (!value) {
                _controlsCollection.Clear();
            }
            var changeControlsCallback = new ChangeControlsCallback(ChangeControls);
            var changeMenuItemsCallback = new ChangeMenuItemsCallback(ChangeMenuItems);

            foreach (Form form in _formsCollection) {
                if (form.InvokeRequired) {
                    form.BeginInvoke(changeControlsCallback, form.Controls, value, force);
                } else {
                    ChangeControls(form.Controls, value, force);
                }
                if (form.Menu != null) {
                    if (form.InvokeRequired) {
                        form.BeginInvoke(changeMenuItemsCallback, form.Menu.MenuItems, value, force);
                    } else {
                        ChangeMenuItems(form.Menu.MenuItems, value, force);
                    }
                }
            }
            UseWaitCursor = !value;
        }

        //---------------------------------------------------------------------------------------------
        private void ChangeControls(Control.ControlCollection controls, bool enabled,
                                          bool force) {
            // Disables all controls (except buttons with 'Cancel' and 'Exit' in the name
            // and StatusStrips and Panels) to the desired boolean.  If a control is already
            // disabled, subsequent calls will not enable that control.
            foreach (Control item in controls) {
                if (item.HasChildren) {
                    ChangeControls(item.Controls, enabled, force);
                }
                if (item.Enabled != enabled &&
                    item.Name.IndexOf("Cancel") == -1 &&
                    item.Name.IndexOf("Exit") == -1 &&
                    item.GetType() != typeof(StatusStrip) &&
                    item.GetType() != typeof(Panel) &&
                    item.GetType() != typeof(Label)) {
                    if (!enabled || _controlsCollection.Contains(item) | force) {
                        item.Enabled = enabled;
                        ProcessObject(item, enabled);
                    }
                }
            }
        }

        //---------------------------------------------------------------------------------------------
        private void ChangeMenuItems(Menu.MenuItemCollection menuItems, bool enabled, bool force) {
            // Disables all menu items other than those with 'Exit', 'About', 'Contents' and
            // 'Manual' in their names to the desired boolean.  If a MenuItem is already disabled,
            // subsequent calls will not disable that control.
            foreach (MenuItem item in menuItems) {
                if (item.MenuItems.Count != 0) {
                    ChangeMenuItems(item.MenuItems, enabled, force);
                }
                if (item.Enabled != enabled && !item.IsParent &&
                    item.Text.IndexOf("Exit") == -1 &&
                    item.Text.IndexOf("About") == -1 &&
                    item.Text.IndexOf("Contents...") == -1 &&
                    item.Text.IndexOf("Manual...") == -1) {
                    if (!enabled || _controlsCollection.Contains(item) | force) {
                        item.Enabled = enabled;
                        ProcessObject(item, enabled);
                    }
                }
            }
        }

        //---------------------------------------------------------------------------------------------
        private void ProcessObject(object processValue, bool enabled) {
            if (!enabled) {
                _controlsCollection.Add(processValue);
            }
            foreach (Delegate item in (ArrayList)_delegatesCollection.Clone()) {
                if (processValue.GetType() == item.Method.GetParameters()[0].ParameterType ||
                    processValue.GetType().IsSubclassOf(item.Method.GetParameters()[0].ParameterType)) {
                    try {
                        item.DynamicInvoke(processValue, enabled);
                    } catch {
                    }
                }
            }
        }

        //---------------------------------------------------------------------------------------------
        public static void RegisterDelegate(Delegate toRegisterDelegate) {
            if (!_delegatesCollection.Contains(toRegisterDelegate)) {
                // add delegate if not already in collection!
                _delegatesCollection.Add(toRegisterDelegate);
            }
        }

        //---------------------------------------------------------------------------------------------
        public static void UnregisterDelegate(Delegate toUnregisterDelegate) {
            if (_delegatesCollection.Contains(toUnregisterDelegate)) {
                // remove delegate if already in collection!
                _delegatesCollection.Remove(toUnregisterDelegate);
            }
        }

        //---------------------------------------------------------------------------------------------
        public static void UnregisterDelegate() {
            _delegatesCollection.Clear();
        }
    }
}
