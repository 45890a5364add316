/*
 * Tests TrackSegment parsing and TrackPoint.distance on small GPX fragments built in memory.
 * Points keep document order, values parse the same under the invariant and German cultures, and a
 * missing heart rate becomes -1. A bad latitude, a missing elevation or a missing time throws
 * ArgumentException.
 */
using System;
using System.Globalization;
using System.Xml;
using RunningStats;
using Xunit;

public class TrackTests {
	static XmlNode segment(string points, out XmlNamespaceManager xmlns) {
		XmlDocument doc = new XmlDocument();
		// The wrapper supplies the GPX default namespace and the gpxtpx prefix, so callers pass
		// only trkpt elements.
		doc.LoadXml("<gpx xmlns='http://www.topografix.com/GPX/1/1' xmlns:gpxtpx='http://www.garmin.com/xmlschemas/TrackPointExtension/v1'><trk><trkseg>" + points + "</trkseg></trk></gpx>");
		xmlns = new XmlNamespaceManager(doc.NameTable);
		xmlns.AddNamespace("x", "http://www.topografix.com/GPX/1/1");
		return doc.SelectSingleNode("x:gpx/x:trk/x:trkseg", xmlns);
	}

	[Theory]
	[InlineData("")]
	[InlineData("de-DE")]
	public void ReadsSegmentPointsInOrder(string culture) {
		// de-DE uses a comma as its decimal separator, so this run catches parsing that follows
		// the current culture; the empty name selects the invariant culture.
		CultureInfo.CurrentCulture = new CultureInfo(culture);
		XmlNamespaceManager xmlns;
		XmlNode node = segment(
			"<trkpt lat='51.5' lon='-0.25'><ele>12.5</ele><time>2026-05-01T07:00:00Z</time>"
			+ "<extensions><gpxtpx:TrackPointExtension><gpxtpx:hr>141</gpxtpx:hr></gpxtpx:TrackPointExtension></extensions></trkpt>"
			+ "<trkpt lat='51.501' lon='-0.251'><ele>13</ele><time>2026-05-01T07:00:05Z</time></trkpt>", out xmlns);

		TrackSegment seg = new TrackSegment(node, xmlns);

		Assert.Equal(2, seg.track_points.Count);
		TrackPoint first = seg.track_points[0];
		Assert.Equal(51.5, first.latitude);
		Assert.Equal(-0.25, first.longitude);
		Assert.Equal(12.5f, first.elevation);
		Assert.Equal(new DateTime(2026, 5, 1, 7, 0, 0, DateTimeKind.Utc), first.tp_time);
		Assert.Equal(DateTimeKind.Utc, first.tp_time.Kind);
		Assert.Equal(141, first.hr);
		Assert.Equal(51.501, seg.track_points[1].latitude);
		Assert.Equal(-1, seg.track_points[1].hr);
	}

	[Theory]
	[InlineData("<trkpt lat='north' lon='-0.25'><ele>12</ele><time>2026-05-01T07:00:00Z</time></trkpt>")]
	[InlineData("<trkpt lat='51.5' lon='-0.25'><time>2026-05-01T07:00:00Z</time></trkpt>")]
	[InlineData("<trkpt lat='51.5' lon='-0.25'><ele>12</ele></trkpt>")]
	public void RejectsBadPoint(string point) {
		XmlNamespaceManager xmlns;
		XmlNode node = segment(point, out xmlns);

		Assert.Throws<ArgumentException>(() => new TrackSegment(node, xmlns));
	}

	static TrackPoint at(double latitude, double longitude) {
		return new TrackPoint { latitude = latitude, longitude = longitude };
	}

	[Fact]
	public void DistanceIsVincentyGeodesic() {
		// Degrees, minutes and seconds are converted to decimal degrees, and southern latitudes
		// are negative.
		TrackPoint flinders = at(-(37 + 57 / 60.0 + 3.72030 / 3600), 144 + 25 / 60.0 + 29.52440 / 3600);
		TrackPoint buninyong = at(-(37 + 39 / 60.0 + 10.15610 / 3600), 143 + 55 / 60.0 + 35.38390 / 3600);

		// The expected distance is checked to three decimal places, and identical points must give
		// exactly zero.
		Assert.Equal(54972.271, TrackPoint.distance(flinders, buninyong), 3);
		Assert.Equal(0, TrackPoint.distance(flinders, flinders));
	}
}
