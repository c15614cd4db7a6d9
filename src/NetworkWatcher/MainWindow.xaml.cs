/*
 * Runs the network command picked in a combo box through cmd.exe and streams its output and error
 * lines into a text box. One button toggles the behaviour: when idle it marks the window busy,
 * clears the output and runs the command on a background task, and while busy it kills the
 * command's process tree. The start and cancel paths share the running flag and the current
 * process. The first command runs as soon as the window opens.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NetworkWatcher {
    public partial class MainWindow : Window {

        /// <summary>
        /// Decides whether the button starts a command or cancels one; only the busy and ready
        /// helpers change it.
        /// </summary>
        public bool isRunning;

        /// <summary>
        /// Replaced on every run; cancelling uses its Id to find the tree to kill.
        /// </summary>
        Process theProcess;

        public MainWindow() {
            InitializeComponent();
            comboBoxCommand.SelectedIndex = 0;
            isRunning = false;
            // The handler ignores its arguments, so passing nulls runs the default first item at
            // startup.
            buttonExecute_Click(null, null);
        }

        void MakeGuiReady() {
            this.Cursor = textBoxOutput.Cursor = Cursors.Arrow;
            buttonExecute.Content = "Execute";
            buttonExecute.Foreground = System.Windows.Media.Brushes.Black;
            isRunning = false;
        }

        void MakeGuiBusy() {
            isRunning = true;
            buttonExecute.Content = "Cancel";
            buttonExecute.Foreground = System.Windows.Media.Brushes.Red;
            this.Cursor = textBoxOutput.Cursor = Cursors.Wait;
            buttonExecute.Cursor = Cursors.Arrow;
        }

        public void StartTheProcess(string command) {
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/c " + command);
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.UseShellExecute = false;

            theProcess = new Process();
            theProcess.StartInfo = info;
            theProcess.OutputDataReceived += OutputHandler;
            theProcess.ErrorDataReceived += OutputHandler;
            theProcess.Start();

            theProcess.BeginOutputReadLine();
            theProcess.BeginErrorReadLine();

            // Blocks only the background task, so the await in the click handler resumes when the
            // command ends.
            theProcess.WaitForExit();
        }

        public void StopTheProcess() {
            // Stops the asynchronous reads before the kill, so the handler appends no further
            // lines.
            theProcess.CancelOutputRead();
            theProcess.CancelErrorRead();
            // Kill the whole tree: killing cmd.exe alone leaves the command running and the output wait hung.
            Process.Start(new ProcessStartInfo("taskkill", "/T /F /PID " + theProcess.Id) { CreateNoWindow = true, UseShellExecute = false }).WaitForExit();
            textBoxOutput.AppendText("\nCANCELLED.\n");
        }

        private void OutputHandler(object sendingProcess, DataReceivedEventArgs outLine) {
            // Data events fire off the UI thread, so the append is marshalled through the
            // dispatcher.
            textBoxOutput.Dispatcher.Invoke(() => {
                textBoxOutput.AppendText(outLine.Data + "\n");
            });
        }

        async void buttonExecute_Click(object sender, RoutedEventArgs e) {
            if (isRunning) {
                StopTheProcess();
            } else {
                MakeGuiBusy();
                textBoxOutput.Clear();
                // Expects every combo box item to be a ComboBoxItem whose content is the command
                // string.
                string command = (string)(comboBoxCommand.SelectedItem as ComboBoxItem).Content;
                await System.Threading.Tasks.Task.Factory.StartNew(() => StartTheProcess(command));
            }
            // Runs after cancelling as well as after a normal finish.
            MakeGuiReady();
        }

        private void About_Click(object sender, RoutedEventArgs e) {
            MessageBox.Show(
                "This program displays, in a window, the output of various Windows commands that probe the network. This saves you the effort of memorizing and typing the commands and also makes it easy to copy and paste the output.\r\n\r\nThe first (default) command executes immediately.  After choosing any other command you must press Execute.\r\n\r\nDistributed as free software, without warranty, by Example Software Co., Springfield, USA.",
                "About Network Watcher",MessageBoxButton.OK
            );
        }

        private void Compliments_Click(object sender, RoutedEventArgs e) {
            System.Diagnostics.Process.Start("http://www.software-maker.example");
        }
    }
}
