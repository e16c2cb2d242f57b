using System.IO;
using Gasse20.Model;
using Newtonsoft.Json;

namespace Gasse20.Tests
{
    /// <summary>The example stand, read as the program reads a CalcData.</summary>
    static class Stand
    {
        public static CalcData Example()
        {
            return JsonConvert.DeserializeObject<CalcData>(File.ReadAllText("Beispielbestand.json"));
        }
    }
}
