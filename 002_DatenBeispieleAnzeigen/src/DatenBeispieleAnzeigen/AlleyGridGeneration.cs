using System;
using Gasse20.Model;
using Gasse20.Calc;
using Newtonsoft.Json;
using DatenBeispieleAnzeigen.Windows;
using System.IO;
using System.Reflection;

namespace DatenBeispieleAnzeigen
{
    /// <summary>
    /// Hauptklass DemoAnwendung:
    /// Aufruf des Fensters "WindowVorverarbeitung"
    /// -> manuelle Vorverarbeitung der Daten (Polygone umwandeln, Gassenbreite etc.)
    /// -> Aufruf des Fensters "WindowGassengenerierung"
    /// -> Gassengenerierung
    /// </summary>
    [Serializable]
    public class AlleyGridGeneration
    {
        //Fenster zur Vorverarbeitung
        private WindowVorverarbeitung Vorverarbeitung { get; set; }
        //Fenster zur Gassenerstellung
        private WindowGassengenerierung Generierung { get; set; }

        /// <summary>
        /// Konstruktor der Klasse "AlleyGridGeneration" -> Übergabe der Daten.
        /// Erstelle in erster Instanz das Fensters zur Vorverarbeitung.
        /// </summary>
        /// <param name="_RawCalcData"></param>
        /// <param name="slopeObstacleFiles"></param>
        public AlleyGridGeneration(CalcData _RawCalcData, SlopeObstacleFiles[] slopeObstacleFiles)
        {
            // The window is shown non-modally, so the constructor returns at once. Everything
            // after preprocessing runs from the Closing handlers chained below.
            Vorverarbeitung = new WindowVorverarbeitung(_RawCalcData, slopeObstacleFiles);
            // Closing fires while the window still exists. The handler reads its InputJustContour
            // and InputWithSurroundings properties at that point.
            Vorverarbeitung.Closing += new System.ComponentModel.CancelEventHandler(vorverarbeitungWindowClosed);
            Vorverarbeitung.Show();
        }

        /// <summary>
        /// Nach Ende der manuellen Datenvorverarbeitung Aufruf des Fensters zur Gassenerstellung
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void vorverarbeitungWindowClosed(object sender, EventArgs e)
        {
            // Both prepared inputs must be set. If either is null, the chain stops here and no
            // generation window is opened.
            if (Vorverarbeitung.InputJustContour != null && Vorverarbeitung.InputWithSurroundings != null)
            {
                // The same two CalcData objects are later passed on to the display window, so they
                // are read from Vorverarbeitung again there.
                Generierung = new WindowGassengenerierung(Vorverarbeitung.InputJustContour, Vorverarbeitung.InputWithSurroundings);
                Generierung.Closing += new System.ComponentModel.CancelEventHandler(generierungWindowClosed);
                Generierung.Show();
            }
        }

        /// <summary>
        /// Aufruf des "WindowGassennetzeAnzeigen" zur Anzeige der generierten Gassennetze
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void generierungWindowClosed(object sender, EventArgs e)
        {
            // The display window opens only if the generation produced a result containing at
            // least one alley grid. A null result or an empty grid array ends the chain silently.
            if (Generierung.ResultData != null && Generierung.ResultData.getAlleyGrids.Length != 0)
            {
                WindowGassennetzeAnzeigen myWindowGassennetz = new WindowGassennetzeAnzeigen(Generierung.ResultData, Vorverarbeitung.InputJustContour, Vorverarbeitung.InputWithSurroundings);
                myWindowGassennetz.Show();
            }
        }

        /// <summary>
        /// Outputdaten für Demo-Zwecke serialisiert speichern: Eingabedaten ohne Umgebungsinformation, Eingabedaten mit
        /// Umgebungsinformation und der Output
        /// </summary>
        /// <param name="gassen"></param>
        /// <param name="InputJustContour"></param>
        /// <param name="InputWithSurroundings"></param>
        private void SaveForDemo(OutputData gassen, CalcData InputJustContour, CalcData InputWithSurroundings)
        {
            const string NAME_JSON1 = "InputWithSurroundings.demo";
            const string NAME_JSON3 = "InputJustContour.demo";
            const string NAME_JSON4 = "AlleyGrids.demo";

            // The files are written next to the executing assembly. WriteAllText replaces any
            // earlier file with the same name.
            string serializationDestinationJson = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
            System.IO.File.WriteAllText(serializationDestinationJson + "\\" + NAME_JSON4, JsonConvert.SerializeObject(gassen, Formatting.Indented));
            System.IO.File.WriteAllText(serializationDestinationJson + "\\" + NAME_JSON1, JsonConvert.SerializeObject(InputWithSurroundings, Formatting.Indented));
            System.IO.File.WriteAllText(serializationDestinationJson + "\\" + NAME_JSON3, JsonConvert.SerializeObject(InputJustContour, Formatting.Indented));
        }
    }
}
