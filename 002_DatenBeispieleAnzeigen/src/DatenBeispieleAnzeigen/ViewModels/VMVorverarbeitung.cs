/*
 * Keeps progress state: a percentage, a remaining time and a completion flag. Assigning a total
 * second count to RestzeitWertSekunden notifies under its own name and then fills the seconds,
 * minutes and hours strings. Each of those strings notifies through RaisePropertyChangedEvent from
 * the ObservableObject base.
 */
using Gasse20.Model;
using System;
using IFFMvvmLib;


namespace DatenBeispieleAnzeigen.ViewModels
{
    public  class VMVorverarbeitung : ObservableObject
    {
        
        #region Attribute /Deklarierung

        /// <summary>
        /// The backing values are private auto-properties rather than fields; they hold whatever
        /// the public properties below last stored.
        /// </summary>
        private string _restzeitSekunden { get; set; }
        private string _restzeitMinuten { get; set; }
        private string _restzeitStunden { get; set; }
        private double _progress { get; set; }
        private long _restzeitWertSekunden { get; set; }
        private bool _finished { get; set; }

        #endregion

        #region Getter / Setter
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

        public long RestzeitWertSekunden
        {
            get
            {
                return _restzeitWertSekunden;
            }
            set
            {   
                _restzeitWertSekunden = value;
                // Its own notification goes out before the three strings are updated, so a
                // listener reacting to it still sees the previous strings.
                RaisePropertyChangedEvent("RestzeitWertSekunden");
                // Example: 7384 yields 4 seconds, 123 % 60 = 3 minutes and 2 hours; negative input
                // keeps its sign, since C# division truncates toward zero.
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
            set {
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
        /// Completion flag; its setter only stores the value and raises no notification.
        /// </summary>
        public bool Finished
        {
            get
            {
                return _finished;
            }
            set
            {
                _finished = value;
            }
        }

        #endregion

        #region Konstruktor
        /// <summary>
        /// Until a second count is assigned, the time strings show "-" while the stored count is 0.
        /// </summary>
        public VMVorverarbeitung()
        {
            ProgressPercent = 0;
            RestzeitSekunden = "-";
            RestzeitMinuten = "-";
            RestzeitStunden = "-";
        }

        #endregion
    }
}
