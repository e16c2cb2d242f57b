/*
 * Validates a CalcData object before any planning runs. It checks the contour, obstacle areas,
 * forest roads, forwarder ways, forwarder areas, connection points and setting parameters in that
 * order. Each problem found adds one German message to a shared text and clears one shared
 * validity flag. Checking carries on after a failure, so a caller sees every problem at once. The
 * constructor does all the work, and callers then read the verdict and the text through the two
 * getters. It may also change the input, by appending a closing point to an almost-closed contour.
 */
using Gasse20.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gasse20.Preprocessing
{
    public class CheckFaultyCalcData
    {
        /// <summary>
        /// Starts true in the constructor and is only ever set to false. Every message appended to
        /// infoMessage is paired with setting this to false.
        /// </summary>
        bool usableCalcData;
        /// <summary>
        /// Collects all messages as one string, separated by newlines. It stays empty exactly when
        /// usableCalcData stays true, because every append in the constructor also clears the flag.
        /// </summary>
        string infoMessage = "";

        /// <summary>
        /// Runs every check at construction time, so an instance holds a fixed verdict for the
        /// input it was given. Later changes to the input are not seen unless a new instance is
        /// built.
        /// </summary>
        public CheckFaultyCalcData(CalcData input)
        {
            usableCalcData = true;
            #region inputIsNull
            // A null input ends validation at once. In that case infoMessage holds only this one
            // line, and no other section is looked at.
            if (input == null)
            {
                infoMessage += "-Es liegen keinerlei Eingangsdaten vor (input == null)\n";
                usableCalcData = false;
                return;
            }
            #endregion
            #region Area
            // The contour checks form one if/else chain. Only the first failing condition among
            // null area, null point array and too few points is reported, and the per-point checks
            // run only when all of these pass.
            if (input.Area == null)
            {
                infoMessage += "-Es liegen keine Konturdaten vor (input.Area==null)\n";
                usableCalcData = false;
            }

            else if (input.Area.Points == null)
            {
                infoMessage += "-Die Konturdaten enthalten keine Punkte (input.Area.Points == null)\n";
                usableCalcData = false;
            }
            else if (input.Area.Points.Length < 3)
            {
                infoMessage += "-Die Konturdaten enthalten zu wenige Punkte (input.Area.Points.Length < 3)\n";
                usableCalcData = false;
            }
            else
            {
                // The loop does not stop at the first null point. Every null index gets its own
                // message, and the flag records that at least one point is missing.
                bool onePointIsNull = false;
                for (int i = 0; i < input.Area.Points.Length; i++)
                {
                    if (input.Area.Points[i] == null)
                    {
                        infoMessage += "-Für den Punkt mit dem Index (" + i + ") der Kontur liegen keine Daten vor.\n" +
                            "(input.Area.Points[" + i + "] == null)\n";
                        usableCalcData = false;
                        onePointIsNull = true;
                    }
                }
                // The closure test reads the first and last point, so it runs only when no point
                // is null.
                if (!onePointIsNull)
                {
                    // The gap between the first and last contour point is measured with the point
                    // type's own distance method. It is then judged against the tolerance from the
                    // setting parameters.
                    double dist_a_b = input.Area.Points[0].distance(input.Area.Points[input.Area.Points.Length - 1]);
                    // The gap is rejected only when setting parameters exist and it exceeds
                    // deviation_Tolerance. When SettingParameter is null, any gap, however large,
                    // falls through to the closing branch below.
                    if (input.SettingParameter != null && dist_a_b > input.SettingParameter.deviation_Tolerance)
                    {
                        infoMessage += "-Der letzte und erste Punkt der Kontur stimmen nicht überein (geschlossenenes Polygon)\n" +
                            "(input.Area.Points[0]!= input.Area.Points[input.Area.Points.Length-1])\n";
                        usableCalcData = false;
                    }
                    else if (dist_a_b > double.Epsilon)
                    {
                        // This replaces the point array on the caller's CalcData object. Code that
                        // uses the input after this check sees the contour with one extra point.
                        input.Area.Points = GetClosedArea(input.Area.Points);
                    }
                }
            }
#endregion
            #region HindernisBereich
            // A null obstacle array is an error, but an empty one passes without a message.
            if (input.ObstacleArea == null)
            {
                infoMessage += "-Es liegen keine Daten für Hindernis-Areale vor (input.ObstacleArea == null)";
                usableCalcData = false;
            }
            else
            {
                for (int i = 0; i < input.ObstacleArea.Length; i++)
                {
                    // Tracks whether this obstacle's points are safe to index. The closing-point
                    // test below reads the first and last element, so it runs only while this
                    // stays true.
                    bool keineNull = true;
                    if (input.ObstacleArea[i].Points == null)
                    {
                        infoMessage += "-Für die Obstacle-Area mit dem Index (" + i + ") liegen keine Punktdaten vor \n" +
                            "(input.ObstacleArea[" + i + "].Points == null)\n";
                        usableCalcData = false;
                        keineNull = false;
                    }
                    else if (input.ObstacleArea[i].Points.Length < 4)
                    {
                        infoMessage += "-Für die Obstacle-Area mit dem Index (" + i + ") liegen zu wenige Punktdaten vor \n" +
                            "(input.ObstacleArea[i].Points.Length < 4)\n" +
                            "Es werden mindesten 4 Punkte benötigt, wobei der erste und letzte Punkt übereinstimmen müssen (geschlossene Fläche)\n";
                        usableCalcData = false;
                        keineNull = false;
                    }
                    else
                    {
                        for (int j = 0; j < input.ObstacleArea[i].Points.Length; j++)
                        {
                            if (input.ObstacleArea[i].Points[j] == null)
                            {
                                infoMessage += "-Für den Punkt mit dem Index (" + j + ") der Obstacl-Area Kontur mit dem Index (" + i + ") liegen keine Daten vor.\n" +
                                    "(input.ObstacleArea[" + i + "].ObstacleContour.Points[" + j + "] == null)\n";
                                usableCalcData = false;
                                keineNull = false;
                            }
                            else if (input.ObstacleArea[i].Points[j].Type != Kind.IsObstacle)
                            {
                                infoMessage += "-Der Punkt mit dem Index (" + j + ") der Obstacle-Area Kontur mit dem Index (" + i + ") hat den Wegtyp (" + input.ObstacleArea[i].Points[j].Type + ")\n" +
                                    "(input.ObstacleArea[" + i + "].ObstacleContour.Points[" + j + "].Type != Kind.IsObstacle)\n" +
                                    "Der Punkt sollte aber vom Typ (" + Kind.IsObstacle + ") ein.\n";
                                usableCalcData = false;
                                keineNull = false;
                            }
                        }
                    }
                    // The closure tolerance for obstacles is a fixed 0.000001 rather than
                    // deviation_Tolerance. Unlike the contour, an open obstacle is only reported
                    // and never closed automatically.
                    if (keineNull && !approxPointDistance(input.ObstacleArea[i].Points[0], input.ObstacleArea[i].Points[input.ObstacleArea[i].Points.Length - 1], 0.000001))
                    {
                        infoMessage += "-Der erste und letzte Punkt des Hindernisses mit dem Index (" + i + ") stimmen nicht überein.\n";
                        usableCalcData = false;
                    }
                }
            }
#endregion
            #region Rückewege
            // An empty road array is accepted. A road that is present must have a non-null,
            // non-empty point array.
            if (input.ForestRoads == null)
            {
                infoMessage += "-Es liegen keine Daten für Rückewege vor (input.ForestRoads==null)\n";
                usableCalcData = false;
            }
            else
            {
                for (int i = 0; i < input.ForestRoads.Length; i++)
                {
                    if (input.ForestRoads[i].Points == null)
                    {
                        infoMessage += "-Für den Rückeweg mit dem Index (" + i + ") liegen keine Punktinformationen vor (input.ForestRoads[" + i + "].Points==null)\n";
                        usableCalcData = false;
                    }
                    else if (input.ForestRoads[i].Points.Length == 0)
                    {
                        infoMessage += "-Für den Rückeweg mit dem Index (" + i + ") liegen keine Punktinformationen vor (input.ForestRoads[" + i + "].Points.Length == 0)\n";
                        usableCalcData = false;
                    }
                    else
                    {
                        // Roads have no closure or minimum-length rule beyond a single point. Each
                        // point only has to exist and have the type Kind.IsForestRoad.
                        for (int j = 0; j < input.ForestRoads[i].Points.Length; j++)
                        {
                            if (input.ForestRoads[i].Points[j] == null)
                            {
                                infoMessage += "-Der Punkt mit dem Index (" + j + ") des Rückeweges mit dem Index (" + i + ") ist nicht initiiert.\n" +
                                    "(input.ForestRoads[" + i + "].Points[" + j + "]==null)\n";
                                usableCalcData = false;
                            }
                            else if (input.ForestRoads[i].Points[j].Type != Kind.IsForestRoad)
                            {
                                infoMessage += "-Der Wegtyp des Punktes mit dem Index (" + j + ") des Rückeweges mit dem Index (" + i + ") ist (" + input.ForestRoads[i].Points[j].Type + ")\n" +
                                    " Der Punkt sollte aber den Typ (" + Kind.IsForestRoad + ") haben.\n";
                                usableCalcData = false;
                            }
                        }
                    }
                }
            }
#endregion
            #region Abfuhrwege
            // Forwarder ways are the only line features that must be present: an empty array fails
            // here, while empty road and area arrays pass.
            if (input.ForwarderWays == null)
            {
                infoMessage += "-Es liegen keine Daten für Abfuhrwege vor (input.ForwarderWays==null)\n";
                usableCalcData = false;
            }

            else if (input.ForwarderWays.Length == 0)
            {
                infoMessage += "-Es wurden keine Abfuhrwege angegeben.\n" +
                    "Bitte mindestens einen Abfuhrweg\n" +
                    "zur Planung hinzufügen.\n";
                usableCalcData = false;
            }
            else
            {
                // The per-way checks match the forest-road checks, except that the required point
                // type is Kind.IsForwarderWay.
                for (int i = 0; i < input.ForwarderWays.Length; i++)
                {
                    if (input.ForwarderWays[i].Points == null)
                    {
                        infoMessage += "-Für den Abfuhrweg mit dem Index (" + i + ") liegen keine Punktinformationen vor (input.ForwarderWays[" + i + "].Points==null)\n";
                        usableCalcData = false;
                    }
                    else if (input.ForwarderWays[i].Points.Length == 0)
                    {
                        infoMessage += "-Für den Abfuhrweg mit dem Index (" + i + ") liegen keine Punktinformationen vor (input.ForwarderWays[" + i + "].Points.Length == 0)\n";
                        usableCalcData = false;
                    }
                    else
                    {
                        for (int j = 0; j < input.ForwarderWays[i].Points.Length; j++)
                        {
                            if (input.ForwarderWays[i].Points[j] == null)
                            {
                                infoMessage += "-Der Punkt mit dem Index (" + j + ") des ForwarderWays mit dem Index (" + i + ") ist nicht initiiert.\n" +
                                    "(input.ForwarderWays[" + i + "].Points[" + j + "]==null)\n";
                                usableCalcData = false;
                            }
                            else if (input.ForwarderWays[i].Points[j].Type != Kind.IsForwarderWay)
                            {
                                infoMessage += "-Der Wegtyp des Punktes mit dem Index (" + j + ") des Abfuhrweges mit dem Index (" + i + ") ist (" + input.ForwarderWays[i].Points[j].Type + ")\n" +
                                    " Der Punkt sollte aber den Typ (" + Kind.IsForwarderWay + ") haben.\n";
                                usableCalcData = false;
                            }
                        }
                    }
                }
            }
#endregion
            #region ForestRoadArea
            // These areas follow the same pattern as the obstacle areas: at least four points, no
            // null points, and a closed outline.
            if (input.ForwarderAreas == null)
            {
                infoMessage += "-Es liegen keine Daten für ForestRoad-Areas vor (input.ForestRoadArea == null)\n";
                usableCalcData = false;
            }
            else
            {
                for (int i = 0; i < input.ForwarderAreas.Length; i++)
                {
                    bool keineNull = true;

                    if (input.ForwarderAreas[i].Points == null)
                    {
                        infoMessage += "-Für die ForestRoad-Area mit dem Index (" + i + ") liegen keine Punktdaten vor \n" +
                            "(input.ForestRoadArea[" + i + "].Points == null)\n";
                        usableCalcData = false;
                        keineNull = false;
                    }
                    else if (input.ForwarderAreas[i].Points.Length < 4)
                    {
                        infoMessage += "-Für die ForestRoad-Area mit dem Index (" + i + ") liegen zu wenige Punktdaten vor \n" +
                           "(input.ForestRoadArea[i].Points.Length < 4)\n" +
                            "Es werden mindesten 4 Punkte benötigt, wobei der erste und letzte Punkt übereinstimmen müssen (geschlossene Fläche)\n";
                        usableCalcData = false;
                        keineNull = false;
                    }
                    else
                    {
                        for (int j = 0; j < input.ForwarderAreas[i].Points.Length; j++)
                        {
                            if (input.ForwarderAreas[i].Points[j] == null)
                            {
                                infoMessage += "Für den Punkt mit dem Index (" + j + ") der ForestRoad-Area mit dem Index (" + i + ") liegen keine Daten vor.\n" +
                                    "(input.ForestRoadArea[" + i + "].Points[" + j + "] == null)\n";
                                usableCalcData = false;
                                keineNull = false;
                            }
                            else if (input.ForwarderAreas[i].Points[j].Type != Kind.IsForwarderWay)
                            {
                                infoMessage += "Der Punkt mit dem Index (" + j + ") der ForestRoad-Area mit dem Index (" + i + ") hat den Wegtyp (" + input.ForwarderAreas[i].Points[j].Type + ")\n" +
                                    "(input.ForestRoadArea[" + i + "].Points[" + j + "].Type != Kind.IsForestRoad)\n";
                                usableCalcData = false;
                                keineNull = false;
                            }
                        }
                    }
                    // The closure tolerance here is a fixed 0.01, looser than the 0.000001 used
                    // for obstacles. For example, a gap of 0.005 passes.
                    if (keineNull && !approxPointDistance(input.ForwarderAreas[i].Points[0], input.ForwarderAreas[i].Points[input.ForwarderAreas[i].Points.Length - 1], 0.01))
                    {
                        infoMessage += "-Der erste und letzte Punkt der ForestRoadArea mit dem Index (" + i + ") stimmen nicht überein.\n";
                        usableCalcData = false;
                    }
                }
            }
#endregion
            #region ConnPoints
            // ConnPoints is a jagged array, so both the outer array and each inner array are
            // checked for null. Empty outer or inner arrays pass without a message.
            if (input.ConnPoints == null)
            {
                infoMessage += "-Es liegen keine Daten für Connectionpoints vor (input.ConnPoints == null)\n";
                usableCalcData = false;
            }
            else
            {
                for (int i = 0; i < input.ConnPoints.Length; i++)
                {
                    if (input.ConnPoints[i] == null)
                    {
                        infoMessage += "-Es liegen keine Daten für das Array der Connectionpoints vor (input.ConnPoints[" + i + "] == null)\n";
                        usableCalcData = false;
                    }
                    else
                    {
                        for (int j = 0; j < input.ConnPoints[i].Length; j++)
                        {
                            if (input.ConnPoints[i][j] == null)
                            {
                                infoMessage += "-Es liegen keine Daten den Connectionpoint vor (input.ConnPoints[" + i + "][" + j + "] == null)\n";
                                usableCalcData = false;
                            }
                        }
                    }
                }
            }

#endregion
            #region Restrictions
            // Every earlier section has already run by this point, so this return only skips the
            // parameter checks. The message about the missing parameters is the last line added.
            if (input.SettingParameter == null)
            {
                infoMessage += "-Es liegen keine Restriktionsdaten vor (input.Restrictions==null)\n";
                usableCalcData = false;
                return;
            }

            if (input.SettingParameter.alley_Distance == null)
            {
                infoMessage += "-Es liegen keine Restriktionsdaten für den Gassenabstand vor (input.Restrictions.Alley_Distance==null)\n";
                usableCalcData = false;
            }
            else if (input.SettingParameter.alley_Distance.max > 0 && input.SettingParameter.alley_Distance.min > 0)
            {
                if (input.SettingParameter.alley_Distance.min > input.SettingParameter.alley_Distance.max)
                {
                    infoMessage += "-Der minimal zulässige Gassenabstand ist größer als der maximal zulässige in den Restriktionsdaten\n" +
                        "(input.Restrictions.Alley_Distance.min > input.Restrictions.Alley_Distance.max)\n";
                    usableCalcData = false;
                }
            }
            else
            {
                if (input.SettingParameter.alley_Distance.min <= 0)
                {
                    infoMessage += "-Der zulässige minimale Gassenabstand ist kleiner/gleich 0 (input.Restrictions.Alley_Distance.min <= 0)\n";
                    usableCalcData = false;
                }
                if (input.SettingParameter.alley_Distance.max <= 0)
                {
                    infoMessage += "-Der zulässige maximale Gassenabstand ist kleiner/gleich 0 (input.Restrictions.Alley_Distance.max <= 0)\n";
                    usableCalcData = false;
                }
            }

            // The remaining parameter checks are independent of each other. Each one requires a
            // strictly positive value and adds its own message, so several bad values give several
            // lines.
            if (input.SettingParameter.max_Alley_Lenght <= 0)
            {
                infoMessage += "-Die angegebene maximale Gassenlänge in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.Max_Alley_Lenght <= 0)\n";
                usableCalcData = false;
            }
            if (input.SettingParameter.angle_Increment <= 0)
            {
                infoMessage += "-Das angegebene Winkelinkrement in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.Angle_Increment <= 0)\n";
                usableCalcData = false;
            }
            if (input.SettingParameter.shift_Increment <= 0)
            {
                infoMessage += "-Das angegebene Verschiebungsinkrement in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.Shift_Increment <= 0)\n";
                usableCalcData = false;
            }
            if (input.SettingParameter.deviation_Tolerance <= 0)
            {
                infoMessage += "-Die angegebene Abweichungstoleranz in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.Deviation_Tolerance <= 0)\n";
                usableCalcData = false;
            }
            if (input.SettingParameter.optimal_alley_distance <= 0)
            {
                infoMessage += "-Der angegebene optimale Gassenabstand in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.optimal_alley_distance <= 0)\n";
                usableCalcData = false;
            }           
            if (input.SettingParameter.harvester_transport_capacity <= 0)
            {
                infoMessage += "-Die angegebene Harvester-Transportkapazität in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.harvester_transport_capacity <= 0)\n";
                usableCalcData = false;
            }
            if (input.SettingParameter.harvester_grab_reach <= 0)
            {
                infoMessage += "-Die angegebene Harvester-Greifreichweite in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.harvester_grab_reach <= 0)\n";
                usableCalcData = false;
            }          
            // The three width checks cover forwarder ways, forest roads and alleys. A zero width
            // fails just like a negative one.
            if (input.SettingParameter.forwarderWayWidth <= 0)
            {
                infoMessage += "-Die angegebene Breite der Abfuhrwege in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.ForwarderWayWidth <= 0)\n";
                usableCalcData = false;
            }
            if (input.SettingParameter.forestRoadWidth <= 0)
            {
                infoMessage += "-Die angegebene Breite der Rückewege in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.ForestRoadWidth <= 0)\n";
                usableCalcData = false;
            }
            if (input.SettingParameter.alleyWidth <= 0)
            {
                infoMessage += "-Die angegebene Breite der Rückegassen in den Restriktionsdaten ist kleiner/gleich 0 \n" +
                    "(input.Restrictions.AlleyWidth <= 0)\n";
                usableCalcData = false;
            }
            #endregion
        }


        /// <summary>
        /// Returns the verdict fixed by the constructor. A true result comes with an empty
        /// getDetails text.
        /// </summary>
        public bool isCalcDataCorrect()
        {
            return usableCalcData;
        }

        /// <summary>
        /// Returns all collected messages in the order the sections were checked, or an empty
        /// string when the input passed every check.
        /// </summary>
        public string getDetails()
        {
            return infoMessage;
        }
        /// <summary>
        /// Diese Methode fügt den ersten Punkt am Ende des Arrays an.
        /// </summary>
        /// <param name="original_array"></param>
        private WayPoint[] GetClosedArea(WayPoint[] original_array)
        {
            if(original_array == null)
            {
                return null;
            }
            List<WayPoint> tmplist = new List<WayPoint>();
            tmplist.AddRange(original_array);
            tmplist.Add(original_array[0]);
            return tmplist.ToArray();
        }

        /// <summary>
        /// Computes the Euclidean distance in X and Y and returns true when it is at most the given
        /// deviation, so the bound itself counts as a match. For example, (0,0) and (0.003,0.004)
        /// are 0.005 apart, which passes with 0.01 but fails with 0.000001.
        /// </summary>
        private bool approxPointDistance(Point a, Point b, double deviation)
        {
            if (Math.Sqrt(Math.Pow(a.X - b.X,2) + Math.Pow(a.Y - b.Y,2)) > deviation)
            {
                return false;
            }
            else
            {
                return true;
            }
        }    
    }
}
