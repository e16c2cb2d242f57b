using Gasse20.Model;

namespace DatenBeispieleAnzeigen
{
    /// <summary>
    /// Fits all input geometry into a canvas with a margin. Computes one uniform scale factor plus
    /// offsets that centre the bounding box.
    /// </summary>
    class ScaleForDisplaying
    {
        public double shiftX;
        public double shiftY;
        public double scale_factor; //Für die Darstellung
        public double max_y;//maximaler y Wert in allen vorkommenden Polygonen
        double max_x;//maximaler x Wert in allen Polygonen
        public double min_x = double.MaxValue / 2; //minimaler x Wert in allen Polygonen
        public double min_y = double.MaxValue / 2;//minimaler y Wert in allen Polygonen
        public ScaleForDisplaying(CalcData input, double canvasWidth, double canvasHeight, double frameWidth)
        {
            //Variablen müssen neu initialisiert werden, sonst ist min_x nach der Ausgabe des ersten Grids immer 0

            min_x = double.MaxValue / 2;
            min_y = double.MaxValue / 2;
            max_y = -double.MaxValue / 2;
            max_x = -double.MaxValue / 2;
            shiftX = 0;
            shiftY = 0;

            // The bounding box covers the recording area, forwarder ways, forest roads and
            // obstacle areas. Geometry outside these lists can land outside the frame.
            foreach (var k in input.Area.Points)//Aufnahmefeld
            {
                if (k.X > max_x)
                {
                    max_x = k.X;
                }
                if (k.X < min_x)
                {
                    min_x = k.X;
                }
                if (k.Y > max_y)
                {
                    max_y = k.Y;
                }
                if (k.Y < min_y)
                {
                    min_y = k.Y;
                }

            }
            //Auch die Wege müssen für die Skalierung berücksichtigt werden
            //Die Wegepunkte zwischen den Stützpunkten jedoch nicht, da X und Y min und max
            //nur an Stützpunkten an den Ecken auftreten können
            foreach (var k in input.ForwarderWays)//RÜckewege
            {
                foreach (var l in k.Points)
                {
                    if (l.X > max_x)
                    {
                        max_x = l.X;
                    }
                    if (l.X < min_x)
                    {
                        min_x = l.X;
                    }
                    if (l.Y > max_y)
                    {
                        max_y = l.Y;
                    }
                    if (l.Y < min_y)
                    {
                        min_y = l.Y;
                    }

                }

            }            
            foreach (var k in input.ForestRoads)//Forstwege
            {
                foreach (var l in k.Points)
                {
                    if (l.X > max_x)
                    {
                        max_x = l.X;
                    }
                    if (l.X < min_x)
                    {
                        min_x = l.X;
                    }
                    if (l.Y > max_y)
                    {
                        max_y = l.Y;
                    }
                    if (l.Y < min_y)
                    {
                        min_y = l.Y;
                    }

                }

            }
            foreach (var k in input.ObstacleArea)//Hindernisbereiche
            {
                foreach (var l in k.Points)
                {
                    if (l.X > max_x)
                    {
                        max_x = l.X;
                    }
                    if (l.X < min_x)
                    {
                        min_x = l.X;
                    }
                    if (l.Y > max_y)
                    {
                        max_y = l.Y;
                    }
                    if (l.Y < min_y)
                    {
                        min_y = l.Y;
                    }
                }
            }

            //Verhältnisberechnung von Rand zu Breite
            double widthToWorkWith = canvasWidth - (2 * frameWidth);
            double heightToWorkWith = canvasHeight - (2 * frameWidth);
            // A zero extent on one axis with positive available width divides by zero and gives an
            // infinite ratio, so the other axis decides the scale.
            double xDiff = widthToWorkWith / (max_x - min_x);
            double yDiff = heightToWorkWith / (max_y - min_y);

            // Taking the smaller ratio keeps the aspect ratio and lets the tighter axis fill its
            // side. Example: a 500x400 canvas with frame 10 leaves 480x380. An extent of 100x50
            // gives ratios 4.8 and 7.6, so the scale is 4.8.
            if (xDiff < yDiff)//asymetrische Vergrößerung wird verhindert
            {
                scale_factor = xDiff;
            }
            else
            {
                scale_factor = yDiff;
            }


            //min_x und min_y sollen überall eine Breite von frameWidth haben

            //aktuelle Verschiebung des Rans min_x=0/min_y=0 zum Rand des Canvas
            shiftX = shiftX + frameWidth;
            shiftY = shiftY + frameWidth;

            //Verschiebung um frame x bzw y Relation
            shiftX = shiftX + ((widthToWorkWith - ((max_x - min_x) * scale_factor)) / 2);//Streckenabgeänderte
            // Leftover space on each axis is split evenly to centre the drawing. Continuing the
            // example: shiftX = 10 + (480 - 480)/2 = 10 and shiftY = 10 + (380 - 240)/2 = 80.
            shiftY = shiftY + ((heightToWorkWith - ((max_y - min_y) * scale_factor)) / 2);//Strecken abhängige Werte

        }
    }
}
