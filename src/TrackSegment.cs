/*
 * Builds a segment by turning each matching "x:trkpt" child into a TrackPoint, kept in document
 * order.
 */
using System.Xml;
using System.Xml.XPath;
using daw.Collections;

namespace RunningStats {
	public class TrackSegment {
		public SyncList<TrackPoint> track_points = new SyncList<TrackPoint>( );

		public TrackSegment() {
		}

		public TrackSegment(XmlNode tsNode, XmlNamespaceManager xmlns) {
			foreach (XmlNode tpNode in tsNode.SelectNodes( "x:trkpt", xmlns )) {
				this.track_points.Add( new TrackPoint( tpNode, xmlns ) );
			}
		}
	}
}
