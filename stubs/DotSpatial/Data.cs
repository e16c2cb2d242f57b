// Stand-in for DotSpatial.Data, which no registry serves: a set of features that is
// written as a real shapefile by NetTopologySuite.IO.Esri.Shapefile.
using System.Collections.Generic;
using System.Linq;
using DotSpatial.Topology;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;

namespace DotSpatial.Data
{
    public class FeatureSet
    {
        private readonly List<Geometry> features = new List<Geometry>();

        /// <summary>
        /// Ignores the feature type; DotSpatial's FeatureSet keeps it.
        /// </summary>
        public FeatureSet(FeatureType featureType)
        {
        }

        public void AddFeature(Geometry geometry)
        {
            features.Add(geometry);
        }

        /// <summary>Writes the features as a shapefile (.shp, .shx, .dbf) with their number as attribute FID.</summary>
        public void SaveAs(string fileName, bool overwrite)
        {
            Shapefile.WriteAllFeatures(features.Select((geometry, i) => (IFeature)new Feature(geometry, new AttributesTable { { "FID", i } })), fileName);
        }
    }
}
