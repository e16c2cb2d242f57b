/*
 * Holds progress state for display: a progress text, a percentage and a remaining time. Writing a
 * total second count to RestzeitWertSekunden splits it into seconds, minutes and hours strings.
 * Each string setter and the progress setters pass their own property name to
 * RaisePropertyChangedEvent from the ObservableObject base.
 */
using IFFMvvmLib;

namespace DatenBeispieleAnzeigen.ViewModels
{
    class VMGassennetzeGenerieren : ObservableObject
    {
        private string _restzeitSekunden;
        private string _restzeitMinuten;
        private string _restzeitStunden;
        private string _fortschritt;
        private double _progress;
        private long _restzeitWertSekunden;

        public string Fortschritt
        {
            get
            {
                return _fortschritt;
            }
            set
            {
                _fortschritt = value;
                RaisePropertyChangedEvent("Fortschritt");
            }
        }

        public double ProgressPercent
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                RaisePropertyChangedEvent("ProgressPercent");
            }
        }

        /// <summary>
        /// Total remaining seconds; this setter raises no notification for itself, only the three
        /// derived strings do.
        /// </summary>
        public long RestzeitWertSekunden
        {
            get
            {
                return _restzeitWertSekunden;
            }
            set
            {
                _restzeitWertSekunden = value;
                // Integer division on long: 3725 gives 5 seconds, 62 % 60 = 2 minutes and 1 hour;
                // hours are not wrapped, so 90000 gives 25.
                RestzeitSekunden = (value % 60).ToString("0");
                RestzeitMinuten = ((value / 60) % 60).ToString("0");
                RestzeitStunden = (value / 3600).ToString("0");
            }
        }

        public string RestzeitSekunden
        {
            get
            {
                return _restzeitSekunden;
            }
            set
            {
                _restzeitSekunden = value;
                RaisePropertyChangedEvent("RestzeitSekunden");
            }
        }

        public string RestzeitMinuten
        {
            get
            {
                return _restzeitMinuten;
            }
            set
            {
                _restzeitMinuten = value;
                RaisePropertyChangedEvent("RestzeitMinuten");
            }
        }

        public string RestzeitStunden
        {
            get
            {
                return _restzeitStunden;
            }
            set
            {
                _restzeitStunden = value;
                RaisePropertyChangedEvent("RestzeitStunden");
            }
        }

        /// <summary>
        /// The time strings start as "-" placeholders while the backing second count stays 0 until
        /// it is first assigned.
        /// </summary>
        public VMGassennetzeGenerieren()
        {
            Fortschritt = "0";
            ProgressPercent = 0;
            RestzeitSekunden = "-";
            RestzeitMinuten = "-";
            RestzeitStunden = "-";
        }
    }
}
