/*
 * Builds a track point from a track point XML element: latitude and longitude come from
 * attributes, and elevation and time come from child elements looked up under the prefix "x".
 * Heart rate is cut from the element's raw inner XML text. A bad latitude, longitude or elevation,
 * or an empty or missing time, throws ArgumentException, while an unreadable heart rate becomes
 * -1. The static distance method returns the ellipsoidal distance in meters between two points
 * using Vincenty's inverse iteration on the WGS 84 ellipsoid.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace RunningStats {
	public sealed class TrackPoint {

		/// <summary>
		/// Latitude and longitude are kept in degrees and are converted to radians only inside the
		/// distance math.
		/// </summary>
		public double latitude;
		public double longitude;
		public float elevation;
		/// <summary>
		/// Set to -1 when no heart rate value can be parsed.
		/// </summary>
		public int hr;
		public DateTime tp_time;

		public TrackPoint()
		{
		}

		public TrackPoint(XmlNode tpNode, XmlNamespaceManager xmlns ) {

			XmlNode e;

			// Invariant culture keeps '.' as the decimal separator whatever the machine's locale
			// is.
			if( !double.TryParse(tpNode.Attributes["lat"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out latitude) ) {
				throw new ArgumentException(string.Format("Could not read a valid latitude from string {0}", tpNode.Attributes["lat"].Value));
			}
			if (!double.TryParse(tpNode.Attributes["lon"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out longitude)) {
				throw new ArgumentException(string.Format("Could not read a valid longitude from string {0}", tpNode.Attributes["lon"].Value));
			}

			// The caller's namespace manager must bind the prefix "x" to the document's namespace,
			// or these lookups find nothing.
			e = tpNode.SelectSingleNode( "x:ele", xmlns );
			if (e == null || !float.TryParse(e.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out elevation)) {
				throw new ArgumentException(string.Format("Could not read a valid elevation from string {0}", e == null ? null : e.InnerText));
			}

			e = tpNode.SelectSingleNode("x:time", xmlns);
			if (e == null || string.IsNullOrEmpty( e.InnerText ) ) {
				throw new ArgumentException(string.Format("Could not read a valid time from trackpoint {0}", tpNode.InnerText));
			}

			// The Utc mode converts any offset in the text to a UTC DateTime.
			tp_time = XmlConvert.ToDateTime(e.InnerText, XmlDateTimeSerializationMode.Utc);
			// Reads the HR value from the body of the node
			string tpNodeVal = tpNode.InnerXml;
			// Takes the text after the first "...:hr>" tag with any prefix, up to the next "</".
			// For example, "<g:hr>152</g:hr>" yields "152".
			int offset = tpNodeVal.IndexOf(":hr>") + 4;
            int endOffset = tpNodeVal.IndexOf("</", offset);
			if (offset >= 0 && endOffset >= 0) {
                tpNodeVal = tpNodeVal.Substring(offset, endOffset - offset);

                if (!int.TryParse(tpNodeVal, out hr))
					hr = -1;
			} else {
				hr = -1;
			}

		}

		/// <summary>
		/// Converts degrees to radians, so 180 becomes π.
		/// </summary>
		Double getLatitudeR() {
			return latitude * Math.PI / 180.0;
		}

		Double getLongitudeR() {
			return longitude * Math.PI / 180.0;
		}

		static double sqr(double a) {
			return a * a;
		}

		// Determines a distance measure between two points. This is currently just distance in meters, but
		// may be extended to include a height component.
		/* The WGS 84 spheroid constants
		 *  See 
		 *  http://en.wikipedia.org/wiki/World_Geodetic_System
		 *  http://en.wikipedia.org/wiki/Flattening#Flattening
		 */
		const double SemiMajorAxis = 6378137.0;
		const double SemiMinorAxis = 6356752.3142;
		const double Flattening = 1.0 / 298.257223563;

		public static double distance(TrackPoint p1, TrackPoint p2) {
			// http://en.wikipedia.org/wiki/Geodesics_on_an_ellipsoid

			double dlon = p2.getLongitudeR() - p1.getLongitudeR();
			// U1 and U2 are reduced latitudes on the auxiliary sphere.
			double U1 = Math.Atan((1 - Flattening) * Math.Tan(p1.getLatitudeR()));
			double U2 = Math.Atan((1 - Flattening) * Math.Tan(p2.getLatitudeR()));

			double sinU1 = Math.Sin(U1);
			double cosU1 = Math.Cos(U1);
			double sinU2 = Math.Sin(U2);
			double cosU2 = Math.Cos(U2);

			// L is the longitude diff between this and next point (lambda)
			double L = dlon;
			// Starting lambda at 2π keeps it apart from the first L, so the loop body runs on the
			// first check.
			double lambda = 2.0 * Math.PI;
			// Because of the pre-decrement, the loop makes at most 99 passes before maxIter
			// reaches 0.
			int maxIter = 100;
			double cosSqrAlpha = 0;
			double sinSigma = 0;
			double cos2SigmaM = 0;
			double cosSigma = 0;
			double sigma = 0;

			// Repeats until two successive lambda estimates agree within 1e-12 radians.
			while (Math.Abs(L - lambda) > 1e-12 && --maxIter > 0) {
				// Formula 14
				double sinL = Math.Sin(L), cosL = Math.Cos(L);
				sinSigma = Math.Sqrt(
					sqr((cosU2 * sinL))
					+
					sqr((cosU1 * sinU2 - sinU1 * cosU2 * cosL))
				);

				// Case for coincident points
				if (sinSigma == 0)
					return 0;

				// The early return above keeps the divisions by sinSigma below from dividing by
				// zero.
				cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosL;

				// Formula 16
				sigma = Math.Atan2(sinSigma, cosSigma);
				double alpha = Math.Asin(cosU1 * cosU2 * sinL / sinSigma);
				cosSqrAlpha = sqr( Math.Cos(alpha));
				cos2SigmaM = cosSigma - 2 * sinU1 * sinU2 / cosSqrAlpha;
				double c = Flattening / 16 * cosSqrAlpha * (4 + Flattening * (4 - 3 * cosSqrAlpha));

				// formula (15)
				lambda = L;
				// Lambda keeps the previous estimate so the loop test can compare it with this new
				// one.
				L = dlon + (1-c) * Flattening * Math.Sin(alpha) * (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1 + 2 * sqr(cos2SigmaM))));
			}

			// Indicates the calculation has failed, this is because of nearly antipodal points.
			if (maxIter == 0)
				throw new Exception("Failed to converge on distance");

			// With cosSqrAlpha = 1 this gives about 0.006739, the second eccentricity squared.
			double uSqr = cosSqrAlpha * ( sqr(SemiMajorAxis) - sqr(SemiMinorAxis) ) / sqr(SemiMinorAxis);
			// Formula 3
			double A = 1 + uSqr / 16384.0 * (4096.0 + uSqr * (-768.0 + uSqr * (320.0 - 175.0 * uSqr)));
			// Formula 4
			double B = uSqr / 1024.0 * (256.0 + uSqr * (-128.0 + uSqr * (74.0 - 47.0 * uSqr)));

			// Formula 6
			double deltaSigma = B * sinSigma * (cos2SigmaM + (B / 4.0) * (cosSigma * (-1 + 2 * sqr(cos2SigmaM)) - (B / 6.0) * cos2SigmaM * (-3 + 4 * sqr(sinSigma)) * (-3 + 4 * sqr(cos2SigmaM))));

			// Formula 19
			double s = SemiMinorAxis * A * (sigma - deltaSigma);

			// The result is in meters, the unit of the axis constants.
			return s;
        }
	}
}
