/*
 * Runs the alley grid calculation on the InputJustContour data on a BackgroundWorker, while the
 * window shows progress and an estimated remaining time. The worker's progress events only store
 * the latest percentage. A one-second DispatcherTimer copies it into the VMVorverarbeitung status,
 * so the display changes at most once a second. When the worker completes, the status is marked
 * finished. A valid OutputData is kept in ResultData; otherwise a message is shown and ResultData
 * stays null. The window then closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using DatenBeispieleAnzeigen.ViewModels;
using Gasse20.Calc;
using Gasse20.Model;

namespace DatenBeispieleAnzeigen.Windows
{
    public partial class WindowGassengenerierung : Window
    {
        private VMVorverarbeitung _status;
        private Stopwatch _stopwatchMilliSecTotal;
        private int _numberOfFiles;
        private int _finishedFiles;
        private CalcData _inputWithSurroundings;
        private CalcData _inputJustContour;
        private CalcAlley _calcAlley;
        private OutputData _resultData;
        /// <summary>
        /// Latest percentage from the worker, written by bgw_ProgressChanged and read by
        /// SecondlyRefresh.
        /// </summary>
        private double _newProgress;

        public VMVorverarbeitung Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public Stopwatch StopwatchMilliSecTotal
        {
            get { return _stopwatchMilliSecTotal; }
            set { _stopwatchMilliSecTotal = value; }
        }

        public int NumberOfFiles
        {
            get { return _numberOfFiles; }
            set { _numberOfFiles = value; }
        }

        public int FinishedFiles
        {
            get { return _finishedFiles; }
            set { _finishedFiles = value; }
        }

        public CalcData InputWithSurroundings
        {
            get { return _inputWithSurroundings; }
            set { _inputWithSurroundings = value; }
        }

        public CalcData InputJustContour
        {
            get { return _inputJustContour; }
            set { _inputJustContour = value; }
        }

        public CalcAlley CalcAlley
        {
            get { return _calcAlley; }
            set { _calcAlley = value; }
        }

        public OutputData ResultData
        {
            get { return _resultData; }
            set { _resultData = value; }
        }

        private double NewProgress
        {
            get { return _newProgress; }
            set { _newProgress = value; }
        }

        public WindowGassengenerierung(CalcData InputJustContour, CalcData InputWithSurroundings)
        {
            ResultData = null;
            NumberOfFiles = 0;
            FinishedFiles = 0;
            var input = new Tuple<CalcData, CalcData>(InputJustContour, InputWithSurroundings);

            InitializeComponent();
            // Status comes from the window's DataContext, so it must be read after
            // InitializeComponent; every handler below relies on it.
            Status = (VMVorverarbeitung)this.DataContext;

            var timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 1) };
            timer.Tick += SecondlyRefresh;
            timer.Start();
            // Stopping the timer on Closed keeps SecondlyRefresh from running after the window is
            // gone.
            Closed += (sender, e) => timer.Stop();

            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += bgw_process;
            worker.ProgressChanged += bgw_ProgressChanged;
            worker.RunWorkerCompleted += bgw_Finished;

            StopwatchMilliSecTotal = new Stopwatch();
            // Started just before the worker, so the elapsed time used for the remaining-time
            // estimate covers only the calculation.
            StopwatchMilliSecTotal.Start();
            worker.RunWorkerAsync(input);
        }

        private void SecondlyRefresh(object sender, EventArgs e)
        {
            // Nothing to update once finished, or before the worker has created CalcAlley.
            if (!Status.Finished && CalcAlley != null)
            {
                // Skips the write when the rounded value is already shown.
                if (Math.Round(NewProgress, 2) == Status.ProgressPercent)
                {
                    return;
                }
                double progress = NewProgress;
                // Elapsed whole seconds divided by the percent done, times the percent left: 30000
                // ms at 25% gives 30 / 25 * 75 = 90 seconds.
                long remainingSeconds = (long)(StopwatchMilliSecTotal.ElapsedMilliseconds / 1000L / progress * (100d - progress));
                Status.ProgressPercent = Math.Round(progress, 2);
                Status.RestzeitWertSekunden = remainingSeconds;
            }
        }

        private void bgw_process(object sender, DoWorkEventArgs e)
        {
            var timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 1) };
            timer.Tick += SecondlyRefresh;
            timer.Start();

            var input = (Tuple<CalcData, CalcData>)e.Argument;
            InputJustContour = input.Item1;
            InputWithSurroundings = input.Item2;

            // CalcAlley receives the worker, which lets it report progress through it.
            // InputWithSurroundings is stored but not passed on.
            CalcAlley = new CalcAlley(InputJustContour, (BackgroundWorker)sender);
            CalcAlley.generateAlleyGrids();
            // The result reaches bgw_Finished through e.Result.
            e.Result = CalcAlley.getResult();
        }

        private void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only a double in UserState counts, and the integer ProgressPercentage is ignored.
            // The value is just stored; the timer shows it.
            if (e.UserState is double)
            {
                NewProgress = (double)e.UserState;
            }
        }

        private void bgw_Finished(object sender, RunWorkerCompletedEventArgs e)
        {
            // Set first, so SecondlyRefresh stops changing the status.
            Status.Finished = true;
            // A result is accepted only with no exception, an OutputData object and non-null alley
            // grids.
            if (e.Error == null && e.Result is OutputData && ((OutputData)e.Result).getAlleyGrids != null)
            {
                ResultData = (OutputData)e.Result;
            }
            else
            {
                // Shows the exception message if there was one, otherwise the calculation's own
                // details.
                MessageBox.Show(e.Error != null ? e.Error.Message : CalcAlley.getDetails(), "Keine Gassennetze erzeugt", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            // Closes in both cases; callers can tell a failure by ResultData still being null.
            Close();
        }
    }
}
