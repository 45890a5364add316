/*
 * Reads the GPX file named on the command line, builds a TrackSegment from each track segment, and
 * prints its point count, summed point-to-point distance and every point. Exit code 2 means no
 * argument was given, 1 means a segment was rejected with ArgumentException, and 0 means success.
 */
using System;
using System.Xml;

namespace RunningStats {
	public static class Program {
		public static int Main(string[] args) {
			if (args.Length < 1) {
				Console.Error.WriteLine("usage: RunningStats <file.gpx>");
				return 2;
			}

			XmlDocument doc = new XmlDocument();
			doc.Load(args[0]);
			XmlNamespaceManager xmlns = new XmlNamespaceManager(doc.NameTable);
			// XPath cannot match elements in a default namespace without a prefix, so the root's
			// namespace is bound to x.
			xmlns.AddNamespace("x", doc.DocumentElement.NamespaceURI);

			int number = 0;
			foreach (XmlNode tsNode in doc.DocumentElement.SelectNodes("x:trk/x:trkseg", xmlns)) {
				TrackSegment segment;
				try {
					segment = new TrackSegment(tsNode, xmlns);
				} catch (ArgumentException e) {
					Console.Error.WriteLine(e.Message);
					return 1;
				}

				double metres = 0;
				// Distances are summed over consecutive pairs, so a segment with zero or one point
				// reports 0 m.
				for (int i = 1; i < segment.track_points.Count; i++) {
					metres += TrackPoint.distance(segment.track_points[i - 1], segment.track_points[i]);
				}
				Console.WriteLine("Segment {0}: {1} points, {2:F1} m", ++number, segment.track_points.Count, metres);
				foreach (TrackPoint p in segment.track_points) {
					Console.WriteLine("  {0:u} {1} {2} {3} {4}", p.tp_time, p.latitude, p.longitude, p.elevation, p.hr);
				}
			}
			return 0;
		}
	}
}
