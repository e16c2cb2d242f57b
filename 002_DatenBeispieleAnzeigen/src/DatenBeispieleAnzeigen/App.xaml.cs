using Gasse20.Model;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using System.Windows;

namespace DatenBeispieleAnzeigen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Start: das erste Argument ist die CalcData-Datei (JSON). Ohne weitere Argumente zeigt MainWindow die Daten,
        /// weitere Argumente sind Hangneigungshindernis-Dateien (*.slopeObstacle) für den automatischen Ablauf AlleyGridGeneration.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            CalcData data = null;
            try
            {
                data = JsonConvert.DeserializeObject<CalcData>(File.ReadAllText(e.Args[0]));
            }
            catch (System.Exception)
            {
            }
            SlopeObstacleFiles[] slopeObstacleFiles = e.Args.Skip(1).Select(SlopeObstacleFiles.getSlopeObstacleFileInfoFromPath).ToArray();

            if (data == null || slopeObstacleFiles.Any(file => file == null || !File.Exists(file.FilePath)))
            {
                MessageBox.Show("Die Eingabedaten konnten nicht gelesen werden.\n\nAufruf: DatenBeispieleAnzeigen <Bestand.json> [<Datei.slopeObstacle> ...]", "Fehler beim Einlesen", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
            }
            else if (slopeObstacleFiles.Length == 0)
            {
                new MainWindow(data).Show();
            }
            else
            {
                new AlleyGridGeneration(data, slopeObstacleFiles);
            }
        }
    }
}
