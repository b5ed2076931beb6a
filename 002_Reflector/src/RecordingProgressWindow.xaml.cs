/*
 * Shows a window bound to a progress model, turns away close requests and keeps itself topmost
 * after it loses focus, then lets the user save the finished recording. SaveFile opens a modal
 * save dialog, deletes any file already at the chosen path and copies the recording there, and
 * reports each failure in its own message window. ForceClose closes the window at once unless the
 * dialog is open. In that case it only sets a flag, and SaveFile calls ForceClose again once the
 * dialog is gone.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ZaltefenWPFControls;

namespace Reflector {
    using DialogResult = System.Windows.Forms.DialogResult;
    using Zaltefen;

    /// <summary>
    /// Interaction logic for RecordingProgressWindow.xaml
    /// </summary>
    public partial class RecordingProgressWindow : Window {

        /// <summary>
        /// Callers update Total and Written through this field, and because it is also the
        /// DataContext, the bindings refresh from its change notifications.
        /// </summary>
        public ProgressModel progressModel;
        private bool CanClose;
        /// <summary>
        /// Non-null while SaveFile has its dialog prepared or open; ForceClose reads it to decide
        /// whether to put off closing.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog SaveFileDialogInstance;
        private bool WaitingOnSaveToClose;

        public RecordingProgressWindow() {
            InitializeComponent();
            this.Icon = App.GetIcon();
            this.progressModel = new ProgressModel() {
                Total = 0,
                Written = 0
            };
            this.DataContext = this.progressModel;
        }

        /// <summary>
        /// Cancels each close until ForceClose has set CanClose.
        /// </summary>
        private void Window_Closing(Object sender, System.ComponentModel.CancelEventArgs e) {
            if (!this.CanClose) {
                e.Cancel = true;
            }
        }

        private void Window_Deactivated(Object sender, EventArgs e) {
            // Each deactivation sets Topmost on the sender, so the window stays above other
            // windows after focus moves away.
            var w = (Window) sender;
            w.Topmost = true;
        }

        public void ForceClose() {
            Logger.V("Tearing down recording progress window");
            if (this.SaveFileDialogInstance == null) {
                this.CanClose = true;
                this.Close();
            } else {
                Logger.V("  waiting on save file dialog before closing");
                this.WaitingOnSaveToClose = true;
            }
        }

        public void SaveAuxiliaryFiles(String[] paths) { }

        public void SaveFile(String path, String extension) {
            Logger.V("Prepare save-file dialog");
            this.SaveFileDialogInstance = new System.Windows.Forms.SaveFileDialog();
            this.SaveFileDialogInstance.AddExtension = true;
            this.SaveFileDialogInstance.DefaultExt = "." + extension;
            this.SaveFileDialogInstance.FileName = "Reflector Recording";
            this.SaveFileDialogInstance.OverwritePrompt = true;
            this.SaveFileDialogInstance.Title = "Save the recording file";
            this.SaveFileDialogInstance.AutoUpgradeEnabled = true;
            this.SaveFileDialogInstance.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            if (extension == "mp4") {
                this.SaveFileDialogInstance.Filter = "MP4 File (.mp4)|*.mp4";
            }

            Logger.V("Show save-file dialog");
            this.Show();
            this.Activate();

            DialogResult result = this.SaveFileDialogInstance.ShowDialog();
            Logger.V("Save file dialog closed. Result: " + result);
            Boolean shouldShowDoneMessage = true;

            if(result == System.Windows.Forms.DialogResult.OK) {
                String chosenFileName = this.SaveFileDialogInstance.FileName;
                // File.Copy without an overwrite flag fails when the target exists, so the old
                // file is removed first; a failed delete still lets the copy run.
                if(File.Exists(chosenFileName)) {
                    try {
                        File.Delete(chosenFileName);
                    } catch (Exception e) {
                        new MessageWindow("Could not overwrite the existing file: " + e.Message) { Owner = this }.ShowDialog();
                        shouldShowDoneMessage = false;
                    }
                }

                try {
                    File.Copy(path, chosenFileName);
                } catch (Exception e) {
                    new MessageWindow("Could not save the recording file: " + e.Message) { Owner = this }.ShowDialog();
                    shouldShowDoneMessage = false;
                }
            }

            // Must be cleared before ForceClose below, or ForceClose would still see the dialog
            // and only set the flag again instead of closing.
            this.SaveFileDialogInstance = null;

            // A close flagged while the dialog was open is carried out after an error message too.
            if (!shouldShowDoneMessage && !this.WaitingOnSaveToClose) {
                return;
            }

            if (this.WaitingOnSaveToClose) {
                this.ForceClose();
            }
        }
    }
}
