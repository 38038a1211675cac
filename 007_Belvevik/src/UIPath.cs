/*
 * Draws one world-map route as a Vectrosity spline with a circle at each end, and moves a marker
 * along it. The constructor turns path-finder nodes, given relative to a matrix top-left, into
 * grid-local points with Y flipped, and Make3dPath builds the line and circles from them. Callers
 * then use AddMarker and call UpdateMarkerPosition repeatedly; it scrolls the line texture, moves
 * the marker and recolours the line when detection changes. For public paths,
 * RecalcPublicPathDetectionPoint sets _detectedProgressPoint, which UpdateMarkerPosition reads to
 * decide detection. ClearPath tears down the line and the marker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using Belvevik;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;

public class UIPath
{
	public enum PathType
	{
		Planning,
		Travelling,
		Attacking,
		Gathering,
		Returning,

		//public
		IncomingDetected,
		IncomingUndetected,
		PublicOutgoing,
		PublicReturning,
	}

	private const float LineTickness = 69f;
	
	private Vector3 _lineOffset;
	private GameObject _pathGo;
	private Material _lineMaterial;
	private Vector3 _tileScale;
	private Vector3 _startPoint;
	private Vector3 _endPoint;
	private VectorLine _myLine;
	private VectorLine _myCircle1;
	private VectorLine _myCircle2;
	private PathType _pathType;

	private Color[] _colors;

	/// <summary>
	/// Below zero means no detection point, so the PublicOutgoing test (progressDirection &lt; -2)
	/// and the PublicReturning test (&gt;= 0) both fail. RecalcPublicPathDetectionPoint sets it to
	/// a fraction of the path, or to 1 for a king.
	/// </summary>
	private float _detectedProgressPoint = -2;
	
	private int _pathId;
	private UIPathMarker _markerComponent;
	private GameObject _parentGroup;
	
	/// <summary>
	/// Spline control points in grid-local tile units with Y negated; the first and last points are
	/// pulled 40% toward their neighbours.
	/// </summary>
	private Vector3[] _linePoints;
	
	public UIPath(List<PathFinderNode> pathPoints, PathType pathType, int pathId, MapPoint matrixTopLeft, GameObject parentGroup, Material lineMaterial, Vector3 tileScale)
	{
		ClearPath();

		// Absolute tile (matrixTopLeft + node) minus GridUpperLeft gives a grid-local point,
		// negated in Y because map rows grow downward. Example: top-left (100,50), node (3,4),
		// GridUpperLeft (90,40) gives (13,-14,-2).
		_startPoint = new Vector3(matrixTopLeft.X + pathPoints[0].X - WorldMapMediator.GridUpperLeft.X, -(matrixTopLeft.Y + pathPoints[0].Y - WorldMapMediator.GridUpperLeft.Y), -2f);
		_endPoint = new Vector3(matrixTopLeft.X + pathPoints[pathPoints.Count - 1].X - WorldMapMediator.GridUpperLeft.X, -(matrixTopLeft.Y + pathPoints[pathPoints.Count - 1].Y - WorldMapMediator.GridUpperLeft.Y), -2f);
		// Unlike _startPoint and _endPoint, these are absolute tiles with no grid offset and no Y
		// flip.
		StartWorldTilePosition = new MapPoint(matrixTopLeft.X + pathPoints[0].X, matrixTopLeft.Y + pathPoints[0].Y);
		EndWorldTilePosition = new MapPoint(matrixTopLeft.X + pathPoints[pathPoints.Count - 1].X, matrixTopLeft.Y + pathPoints[pathPoints.Count - 1].Y);
		Detected = false;
		
		_linePoints = ConvertToVecor3Array(pathPoints, matrixTopLeft, true);
		
		_pathId = pathId;
		_pathType = pathType;
		_parentGroup = parentGroup;
		// A per-path copy of the material, so the texture-offset scrolling in UpdateMarkerPosition
		// moves only this path's line.
		_lineMaterial = new Material(lineMaterial);
		_tileScale = tileScale;
		
		Make3dPath();
	}

	public PathType PathDisplayType
	{
		get { return _pathType; }
	}

	public int PathId
	{
		get { return _pathId; }
	}
	
	public MapPoint StartWorldTilePosition { get; private set; }
	public MapPoint EndWorldTilePosition { get; private set; }
	
	public bool Detected { get; set; }

	public void UpdateMarkerPosition(float progress, long travelTimeMilliseconds, bool watchTowerDetected)
	{
		//clamp progress value
		progress = Mathf.Clamp01(progress);
		
		if(_markerComponent != null)
		{
			// Returning markers recompute progress from the remaining time over the full trip time
			// for this many points. Example: 2500 ms remaining of 10000 ms gives 0.75.
			if(_markerComponent.PathMarkerData.IsReturning())
			{
				var marker = _markerComponent.PathMarkerData;
				CommanderData data = marker.CommanderData;
				long realTravelTime = data.TravelTimeMiliseconds(_linePoints.Length, data.Commander.DeploymentData.DeploymentType, data.ConqueredTile != null ? data.ConqueredTile.Type : ConquerableType.Resource);
				progress = 1.0f - (float)((double)travelTimeMilliseconds/(double)realTravelTime);
			}

			_markerComponent.PathMarkerData.Progress = progress;
			_markerComponent.PathMarkerData.TravelTimeMilliseconds = travelTimeMilliseconds;

			// Each call scrolls the texture by 0.005, wrapped into 0..1. Returning types scroll
			// the other way.
			float lineOffsetDelta = 0.005f;
			
			// line on back or incoming direction will go reverse
			float progressDirection = progress;
			// The spline runs from the first node to the last, but for non-returning types the
			// marker sits at 1 - progress. Example: progress 0.25 puts it at 0.75 along the
			// spline.
			if(_pathType != PathType.Returning && _pathType != PathType.PublicReturning)
			{
				progressDirection = 1.0f - progress;
			}
			else
			{
				lineOffsetDelta *= -1;
			}
			
			// PublicOutgoing counts as detected once the marker's spline position drops below the
			// detection point. Example: point 0.6 and position 0.5 give detected. PublicReturning
			// is detected whenever any point was found. Other types keep the caller's flag.
			if(_pathType == PathType.PublicOutgoing)
			{
				watchTowerDetected = progressDirection < _detectedProgressPoint;
			}
			else if(_pathType == PathType.PublicReturning)
			{
				watchTowerDetected = _detectedProgressPoint >= 0.0f;
			}
			
			
			_lineMaterial.mainTextureOffset = new Vector2(NGUIMath.Wrap01(_lineMaterial.mainTextureOffset.x + lineOffsetDelta), _lineMaterial.mainTextureOffset.y);

			// GetPoint3D01 returns line-local tile units, so scaling by the tile size and adding
			// _lineOffset matches the line object's transform.
			Vector3 newMarkerPosition = _lineOffset + _myLine.GetPoint3D01(progressDirection) * _tileScale.x;
			newMarkerPosition.z = 0f;
			_markerComponent.gameObject.transform.localPosition = newMarkerPosition;
			
			// Reverses the conversion, dividing by the tile scale, undoing the Y flip and adding
			// GridUpperLeft, to test the absolute tile under the marker.
			bool inCurrentGrid = WorldMapManager.IsWorldPointInCurrentGrid(new MapPoint((int)(newMarkerPosition.x / _tileScale.x) + WorldMapMediator.GridUpperLeft.X, (int)(-newMarkerPosition.y / _tileScale.y) + WorldMapMediator.GridUpperLeft.Y));
			_markerComponent.IsInCurrentGrid = inCurrentGrid;
			
			// Only the public types copy the flag into Detected. For other types, Detected stays
			// whatever was set from outside, and a mismatch only triggers the recolour below when
			// it is already true.
			if(Detected != watchTowerDetected)
			{
				if(_pathType == PathType.PublicOutgoing || _pathType == PathType.PublicReturning)
				{
					Detected = watchTowerDetected;
				}
				
				if(Detected)
				{
					_markerComponent.PathMarkerData.PublicDetected = true;
					
					Color detectedColor = Utilities.IncomingDetectedPathColor;
					if(_pathType == PathType.PublicOutgoing || _pathType == PathType.PublicReturning)
					{
						//authentically passed a watchtower - modify color
						detectedColor = Utilities.PassingWatchTowerPathColor;
					}
					
					_myLine.SetColor(detectedColor);
					// Resets the draw range to the whole line, undoing the ±15-segment window
					// drawn while undetected.
					_myLine.drawStart = 0;
					_myLine.drawEnd = _myLine.GetSegmentNumber();
					_myLine.Draw3D();

					// One colour per segment, with alpha zeroed where the segment's start point
					// lies outside the current grid; points3 are grid-local, so adding
					// GridUpperLeft yields absolute tiles.
					var lineColors = new Color[_myLine.points3.Length - 1];
					for ( int i = 0; i < _myLine.points3.Length - 1; i++ )
					{
						inCurrentGrid = WorldMapManager.IsWorldPointInCurrentGrid(new MapPoint((int)(_myLine.points3[i].x + WorldMapMediator.GridUpperLeft.X), (int)(-_myLine.points3[i].y + WorldMapMediator.GridUpperLeft.Y)));
						lineColors[i] = SetColorAlpha(detectedColor, inCurrentGrid ? detectedColor.a : 0f);
					}
					
					_myLine.SetColorsSmooth(lineColors);
					_myLine.Draw3D();

					_myCircle1.SetColor(detectedColor);
					_myCircle1.Draw3D();

					_myCircle2.SetColor(detectedColor);
					_myCircle2.Draw3D();
				}
			}
			
			if(!Detected)
			{
				// Hidden paths show only a moving window of up to 15 segments either side of the
				// marker. Alpha ramps 0 to 0.6 up to the marker and 0.6 to 0 after it. Example:
				// 100 segments with the marker at 20 give window 5..35, and segment 10 gets alpha
				// lerp(0,0.6,5/15) = 0.2.
				if(_pathType == PathType.IncomingUndetected || _pathType == PathType.PublicOutgoing || _pathType == PathType.PublicReturning)
				{
					int segments = _myLine.GetSegmentNumber();
					int currentLinePoint = _myLine.GetSegmentIndexNearest01(progressDirection);
					int start = Math.Max(0, currentLinePoint - 15);
					int end = Math.Min(segments, currentLinePoint + 15);

					// The buffer is reallocated only when the segment count changes.
					if(_colors == null || _colors.Length != segments)
					{
						_colors = new Color[segments];
					}
					
					// Colours are rebuilt and redrawn only when the window has moved since the
					// last draw.
					if(_myLine.drawStart != start || _myLine.drawEnd != end)
					{
						for ( int i = 0; i < segments; i++ )
						{
							if ( i < start || i > end )
							{
								// Segments outside the window get the hidden colour rather than
								// being skipped, because SetColorsSmooth receives the whole array.
								_colors[i] = Utilities.HiddenPublicPathColor;
							}
							else
							{
								_colors[i] = Utilities.PublicPathColor;
								if ( i <= currentLinePoint )
								{
									_colors[i].a = Mathf.Lerp(0f, 0.6f, currentLinePoint - start > 0 ? ((float)(i - start)) / (float)(currentLinePoint - start) : 0f);
								}
								else
								{
									_colors[i].a = Mathf.Lerp(0.6f, 0f, end - currentLinePoint > 0 ? ((float)(i - currentLinePoint)) / (float)(end - currentLinePoint) : 0f);
								}
							}

							// The grid test runs after the ramp and can zero the alpha of any
							// segment, inside the window or not.
							inCurrentGrid = WorldMapManager.IsWorldPointInCurrentGrid(new MapPoint((int)(_myLine.points3[i].x + WorldMapMediator.GridUpperLeft.X), (int)(-_myLine.points3[i].y + WorldMapMediator.GridUpperLeft.Y)));
							_colors[i].a = inCurrentGrid ? _colors[i].a : 0;
						}

						_myLine.SetColorsSmooth(_colors);
						
						_myLine.drawStart = start;
						_myLine.drawEnd = end;
					
						_myLine.Draw3D();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Needs at least two nodes when reduceVectorScaleOfEndPoints is true, since it reads path[1]
	/// and path[Count-2]. The 0.4 pull matches the 0.4 radius of the end circles. Example: nodes
	/// (0,0),(1,0) move the first point to x 0.4.
	/// </summary>
	private Vector3[] ConvertToVecor3Array(List<PathFinderNode> path, MapPoint matrixTopLeft, bool reduceVectorScaleOfEndPoints)
	{
		var pathPoints = new Vector3[path.Count];
		for ( int i = 0; i < path.Count; i++ )
		{
			if ( reduceVectorScaleOfEndPoints && i == 0 )
			{
				Vector2 startDirection = new Vector2(path[1].X - path[0].X, path[1].Y - path[0].Y) * 0.4f;
				pathPoints[i] = new Vector3(matrixTopLeft.X + path[0].X + startDirection.x, -(matrixTopLeft.Y + path[0].Y + startDirection.y), -2f);
			}
			else if ( reduceVectorScaleOfEndPoints && i == path.Count - 1 )
			{
				Vector2 endDirection = new Vector2(path[path.Count - 2].X - path[path.Count - 1].X, path[path.Count - 2].Y - path[path.Count - 1].Y) * 0.4f;
				pathPoints[i] = new Vector3(matrixTopLeft.X + path[path.Count - 1].X + endDirection.x, -(matrixTopLeft.Y + path[path.Count - 1].Y + endDirection.y), -2f);
			}
			else
			{
				pathPoints[i] = new Vector3(matrixTopLeft.X + path[i].X, -(matrixTopLeft.Y + path[i].Y), -2f);
			}
			
			pathPoints[i].x -= WorldMapMediator.GridUpperLeft.X;
			// Y is already negated, so adding GridUpperLeft.Y gives -(Y - GridUpperLeft.Y), the
			// same grid-local flip used for _startPoint.
			pathPoints[i].y += WorldMapMediator.GridUpperLeft.Y;
		}
		
		return pathPoints;
	}

	private Color SetColorAlpha(Color c, float alpha)
	{
		return new Color(c.r, c.g, c.b, alpha);
	}

	private void Make3dPath()
	{
		var layer = LayerMask.NameToLayer("Map");
		
		_pathGo = new GameObject( _pathId.ToString() );
		_pathGo.transform.parent = _parentGroup.transform;
		_pathGo.transform.localScale = Vector3.one;
		_pathGo.transform.localPosition = Vector3.zero;
		
		// add small adjustment to line offset consoiring return/travel path doesn't overlay
        _lineOffset = Vector3.zero;
		
		Color pathColor;
		switch ( _pathType )
		{
		case PathType.Travelling:
			// Each type gets its own offset for the line object, which UpdateMarkerPosition also
			// adds to the marker. The offsets keep travel, return and incoming lines from drawing
			// over each other.
			_lineOffset = new Vector3(-20f, 20f, -1f);
			pathColor = Utilities.TravellingPathColor;
			break;
		case PathType.Attacking:
			_lineOffset = new Vector3(-20f, 20f, -1f);
			pathColor = Utilities.AttackingPathColor;
			break;
		case PathType.Gathering:
			_lineOffset = new Vector3(5, -5f, -1f);
			pathColor = Utilities.StationedPathColor;
			break;
		case PathType.Returning:
			_lineOffset = new Vector3(20f,-20f, -1f);
			pathColor = Utilities.ReturningPathColor;
			break;
		case PathType.IncomingUndetected:
			_lineOffset = new Vector3(-10f, 10f, -1f);
			pathColor = Utilities.IncomingUndetectedPathColor;
			break;
		case PathType.IncomingDetected:
			_lineOffset = new Vector3(-10f, 10f, -1f);
			pathColor = Utilities.IncomingDetectedPathColor;
			break;
		case PathType.PublicOutgoing:
		case PathType.PublicReturning:
			_lineOffset = new Vector3(-10f, 10f, -1f);
			pathColor = Utilities.PublicPathColor;
			break;
		default:
			pathColor = Utilities.DefaultPathColor;
			break;
		}
		
		var count = _linePoints.Length;
		// The spline is sampled at eight points per control point plus one. Example: 5 control
		// points give 41 points and 40 segments.
		var timeLength = 8*count;
		
		var noOfPoints = timeLength + 1;
		
		var points = new Vector3[noOfPoints];

		_myLine = new VectorLine( "Path", points, _lineMaterial, LineTickness, LineType.Continuous );
		_myLine.vectorObject.transform.parent = _pathGo.transform;
		_myLine.vectorObject.transform.localPosition = _lineOffset;
		_myLine.vectorObject.transform.localScale = _tileScale;
		
		_myLine.joins = Joins.Fill;
		_myLine.maxWeldDistance = 10.0f;
		
		// MakeSpline fills the preallocated points array from the control points, so the segment
		// count above fixes how smooth the curve is.
		_myLine.MakeSpline( _linePoints );
		_myLine.layer = layer;
		
		_myLine.SetColor(pathColor);
		_myLine.SetTextureScale( 3.0f );
		_myLine.Draw3D();

		var lineColors = new Color[_myLine.points3.Length - 1];
		for ( int i = 0; i < _myLine.points3.Length - 1; i++ )
		{
			bool inCurrentGrid = WorldMapManager.IsWorldPointInCurrentGrid(new MapPoint((int)(_myLine.points3[i].x + WorldMapMediator.GridUpperLeft.X), (int)(-_myLine.points3[i].y + WorldMapMediator.GridUpperLeft.Y)));
			lineColors[i] = SetColorAlpha(pathColor, inCurrentGrid ? pathColor.a : 0f);
		}
		
		_myLine.SetColorsSmooth(lineColors);
		_myLine.Draw3D();

		// Each circle is made transparent when its end tile lies outside the current grid.
		Color circleColor1 = SetColorAlpha(pathColor, 
			WorldMapManager.IsWorldPointInCurrentGrid(new MapPoint((int)(_startPoint.x + WorldMapMediator.GridUpperLeft.X), (int)(-_startPoint.y + WorldMapMediator.GridUpperLeft.Y))) ? pathColor.a : 0f);

		// A 32-point circle of radius 0.4 tiles around the start.
		_myCircle1 = new VectorLine("Circle1", new Vector3[32], _lineMaterial, LineTickness, LineType.Continuous);
		_myCircle1.vectorObject.transform.parent = _pathGo.transform;
		_myCircle1.vectorObject.transform.localPosition = Vector3.zero;
		_myCircle1.vectorObject.transform.localScale = _tileScale;
		
		_myCircle1.joins = Joins.Fill;
		_myCircle1.maxWeldDistance = 10.0f;
		_myCircle1.MakeCircle(_startPoint, 0.4f);
		_myCircle1.layer = layer;
		_myCircle1.SetColor(circleColor1);
		_myCircle1.SetTextureScale(3.0f);

		Color circleColor2 = SetColorAlpha(pathColor, 
			WorldMapManager.IsWorldPointInCurrentGrid(new MapPoint((int)(_endPoint.x + WorldMapMediator.GridUpperLeft.X), (int)(-_endPoint.y + WorldMapMediator.GridUpperLeft.Y))) ? pathColor.a : 0f);

		_myCircle2 = new VectorLine("Circle2", new Vector3[32], _lineMaterial, LineTickness, LineType.Continuous);
		_myCircle2.vectorObject.transform.parent = _pathGo.transform;
		_myCircle2.vectorObject.transform.localPosition = Vector3.zero;
		_myCircle2.vectorObject.transform.localScale = _tileScale;
		
		_myCircle2.joins = Joins.Fill;
		_myCircle2.maxWeldDistance = 10.0f;
		_myCircle2.MakeCircle(_endPoint, 0.4f);
		_myCircle2.layer = layer;
		_myCircle2.SetColor(circleColor2);
		_myCircle2.SetTextureScale(3.0f);

		// Circles of hidden or public paths are set up but not drawn; the detection branch of
		// UpdateMarkerPosition draws them later.
		if(_pathType != PathType.IncomingUndetected && _pathType != PathType.PublicOutgoing && _pathType != PathType.PublicReturning)
		{
			_myCircle1.Draw3D();
			_myCircle2.Draw3D();
		}
	}

	/// <summary>
	/// Walks the segments from the last point backward and stops at the first one that touches the
	/// watchtower circle. That point's index over the point count becomes _detectedProgressPoint.
	/// Example: 10 points, first hit at i=7, gives 0.7. A null location returns with the previous
	/// value left unchanged.
	/// </summary>
	public void RecalcPublicPathDetectionPoint(MapPoint myKingdomLocation, float watchTowerOuterRadius, bool isKing = false)
	{	
		if(myKingdomLocation == null)
		{
			return ;
		}

		bool intersects = false;

		// The circle centre is grid-local with Y positive, so the line points' Y is negated back
		// below to compare in the same space.
		var circlePos = new Vector2(myKingdomLocation.X - WorldMapMediator.GridUpperLeft.X, myKingdomLocation.Y - WorldMapMediator.GridUpperLeft.Y);
		var totalSegments = _linePoints.Length;

		int i = totalSegments - 1;
		if(i > 0)
		{
			while(i > 0)
			{
				intersects = IntersectLineCircle(circlePos, watchTowerOuterRadius, new Vector2(_linePoints[i].x, -_linePoints[i].y), new Vector2(_linePoints[i-1].x, -_linePoints[i-1].y));
				if(intersects)
				{
					_detectedProgressPoint = (float)i / (float)totalSegments;
					break;
				}
				
				--i;
			}
		}

		if( intersects == false )
		{
			_detectedProgressPoint = -2f;
		}
		
		if(isKing)
		{
			// A king always gets 1, so PublicReturning is always detected and PublicOutgoing is
			// detected at any position below 1.
			_detectedProgressPoint = 1f;
		}
	}
	
	/// <summary>
	/// Projects the circle centre onto the segment and clamps it to an end when the projection
	/// falls before seg_a or beyond seg_b.
	/// </summary>
	private static Vector2 ClosestPointOnSegment(Vector2 circ_pos, Vector2 seg_a, Vector2 seg_b)
	{
		var seg_v = seg_b - seg_a;
		var pt_v = circ_pos - seg_a;

		if(seg_v.magnitude <= 0.0f)
		{
			Logger.LogUi(LogLevel.ERROR, "ClosestPointOnSegment Invalid segment length");
		}

		var seg_v_unit = seg_v / seg_v.magnitude;
		float proj = Vector2.Dot(pt_v, seg_v_unit);
		if(proj <= 0.0f)
		{
			return seg_a;
		}
		
		if(proj >= seg_v.magnitude)
		{
			return seg_b;
		}
		
		var closest = seg_v_unit * proj;
		return closest + seg_a;
	}

	/// <summary>
	/// Touching counts as intersecting: distance equal to the radius returns true.
	/// </summary>
	private static bool IntersectLineCircle(Vector2 circ_pos, float circ_rad, Vector2 seg_a, Vector2 seg_b)
	{
		var closest = ClosestPointOnSegment(circ_pos, seg_a, seg_b);

		var dist_v = circ_pos - closest;

		if(dist_v.magnitude > circ_rad)
		{
			return false;
		}

		if(dist_v.magnitude <= 0.0f)
		{
			Logger.LogUi(LogLevel.DEBUG, "Circle's center is exactly on segment");
		}

		return true;
	}
	
	/// <summary>
	/// Destroys any previous marker first. Planning paths get no new marker, so they return null
	/// after clearing. The new marker is positioned at once with detection passed as false.
	/// </summary>
	public UIPathMarker AddMarker(PathMarkerData markerData)
	{
		if (_pathGo != null && markerData != null)
		{
			//remove old marker when add new
			if(_markerComponent != null)
			{
				UnityEngine.Object.Destroy(_markerComponent.gameObject);
				_markerComponent = null;
			}
			
			if (_pathType != PathType.Planning)
			{
				GameObject marker = Utilities.InstantiatePrefab("MapMarker");
				marker.transform.parent = _pathGo.transform;
				
				marker.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				marker.transform.localPosition = Vector3.zero;

				marker.GetComponent<UIForwardEvents>().target = GameObject.Find( "BackgroundTouch (MapTouchCapture)" );
				
				_markerComponent = marker.GetComponent<UIPathMarker>();
				_markerComponent.PathMarkerData = markerData;
				UpdateMarkerPosition(markerData.Progress, markerData.TravelTimeMilliseconds, false);
			}
			
			return _markerComponent;
		}
		return null;
	}
	
	public UIPathMarker GetMarker()
	{
		return _markerComponent;
	}
	
	/// <summary>
	/// Detaches the path object from its parent and hands it to VectorLine.Destroy along with the
	/// line, then destroys the marker's GameObject.
	/// </summary>
	public void ClearPath()
	{
		if(_pathGo != null)
		{
			_pathGo.transform.parent = null;
			VectorLine.Destroy(ref _myLine, _pathGo);
		}
		
		if(_markerComponent != null)
		{
			UnityEngine.Object.Destroy(_markerComponent.gameObject);
			_markerComponent = null;
		}
	}
}
