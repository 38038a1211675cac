/*
 * Fills a reusable 512-by-512 byte grid, centred on a chosen map tile, from realm data and answers
 * path queries within it. PopulatePathfindingMatrix must run first: it clears the grid, records
 * the centre, and writes 1 into in-bounds cells whose tile is null, a kingdom, has id "G" or has
 * type Null. FindPathBetweenTiles shifts world tile coordinates into grid indices and passes them
 * to the pathfinder.
 */
using System.Drawing;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;

public class PathSystemManager {
	private byte[][] _searchMatrix;
	private IPathFinder _pathFinder;
	private MapPoint _gridMatrixCenter;
	private MapPoint _matrixTopLeft;
	/// <summary>
	/// Half the grid edge; the grid spans 2 * 256 = 512 cells per axis and is indexed [x][y].
	/// </summary>
	private int _halfMatrixSize = 256;

	public PathSystemManager() { }

	// -- Safe to get these immediately after `PopulatePathfindingMatrix` has been called.
	public MapPoint MatrixTopLeft {
		get {
			return _matrixTopLeft;
		} // get
	} // MatrixTopLeft

    public void PopulatePathfindingMatrix( RealmData realmData, MapPoint gridMatrixCenter ) 
	{
		ResetPathfindingMatrix();

		// With centre (1000, 2000) the top-left is (744, 1744), so grid cell [0][0] stands for
		// that world tile.
		_matrixTopLeft = new MapPoint( ( gridMatrixCenter.X - _halfMatrixSize ), 
		                               ( gridMatrixCenter.Y - _halfMatrixSize ) );
        _gridMatrixCenter = gridMatrixCenter;

		int topLeftX = _gridMatrixCenter.X - _halfMatrixSize;
		int topLeftY = _gridMatrixCenter.Y - _halfMatrixSize;
		
		// We know of tiles that are outside the realm. We use these tiles to mark the area as impassable for pathfinding. 
		Point boundsTopLeft = new Point(realmData.BoundsUpperLeft.X, realmData.BoundsUpperLeft.Y);
		// Subtracting 1 makes the lower-right bound exclusive: a BoundsLowerRight of (600, 600)
		// keeps 599 as the last column and row.
		Point boundsBottomRight = new Point(realmData.BoundsLowerRight.X-1, realmData.BoundsLowerRight.Y-1);

		for ( int columnIndex = 0; columnIndex < _halfMatrixSize * 2; columnIndex++ ) 
		{
			for ( int lineIndex = 0; lineIndex < _halfMatrixSize * 2; lineIndex++ ) 
			{
				// Cells outside the realm bounds are skipped and keep the 0 written by the reset.
				if ( topLeftX + columnIndex < boundsTopLeft.X || topLeftX + columnIndex > boundsBottomRight.X || topLeftY + lineIndex < boundsTopLeft.Y || topLeftY + lineIndex > boundsBottomRight.Y) 
				{
					continue;
				} // if

				Tile tile = realmData.GetTile( topLeftX + columnIndex, topLeftY + lineIndex );

                // A tile is considered outside of the realm id if it's undefined, part of kingdom, or mainly part of sea
				if ( ( tile == null ) || tile.IsKingdom() || tile.Id.Equals("G") || tile.Type == TileType.Null ) 
				{
					_searchMatrix[columnIndex][lineIndex] = 1;
				} // if
			} // for i
		} // for j
    } // PopulatePathfindingMatrix
	
    /// <summary>
    /// Allocates the grid and configures the pathfinder only on the first call, then zeroes every
    /// cell on each call so no marks survive from an earlier centre.
    /// </summary>
    private void ResetPathfindingMatrix() {
        if (_searchMatrix == null) {
            _searchMatrix = new byte[_halfMatrixSize * 2][];
            for ( int matrixIndex = 0; matrixIndex < _searchMatrix.Length; matrixIndex++ ) {
                _searchMatrix [matrixIndex] = new byte[ _halfMatrixSize * 2 ];
            } // for x
            
            _pathFinder = new PathFinderFast(_searchMatrix);
            _pathFinder.Formula = HeuristicFormula.EuclideanNoSQR;
            _pathFinder.Diagonals = true;
            _pathFinder.HeavyDiagonals = true;
            _pathFinder.HeuristicEstimate = 3;
            _pathFinder.PunishChangeDirection = false;
            _pathFinder.TieBreaker = false;
            _pathFinder.QuickFindAndOptimizeLimit = 40000;
            // Running as a Unity web player raises the quick-find limit from 40000 to 120000.
            if (Application.isWebPlayer) {
                _pathFinder.QuickFindAndOptimizeLimit = 120000;
            }
            _pathFinder.MaxToFindLimit = 1000000;
            _pathFinder.DebugProgress = false;
            _pathFinder.DebugFoundPath = false;
        }
        
        for ( int matrixLineIndex = 0; matrixLineIndex < _searchMatrix.Length; matrixLineIndex++ ) {
            for ( int matrixColumnIndex = 0; matrixColumnIndex < _searchMatrix[0].Length; matrixColumnIndex++ ) {
                _searchMatrix[matrixColumnIndex][matrixLineIndex] = 0;
            } // for x
        } // for x
    }
	
	public PathFinderResult FindPathBetweenTiles( MapPoint startTilePos, MapPoint endTilePos ) 
	{
		if ( _pathFinder != null ) {
	    	// World tile to grid index: with centre (1000, 2000), tile (800, 1900) becomes (56,
	    	// 156); valid indices run from 0 to 511.
	    	int searchSpaceX = startTilePos.X - _gridMatrixCenter.X + _halfMatrixSize;
	    	int searchSpaceY = startTilePos.Y - _gridMatrixCenter.Y + _halfMatrixSize;
	    	
	    	int searchSpaceEndX = endTilePos.X - _gridMatrixCenter.X + _halfMatrixSize;
	    	int searchSpaceEndY = endTilePos.Y - _gridMatrixCenter.Y + _halfMatrixSize;

	    	// An end tile such as (1300, 2000) gives 556 here, so a warning is logged and no
	    	// search runs.
	    	if ( searchSpaceEndX < 0 || searchSpaceEndX >= _halfMatrixSize * 2 || searchSpaceEndY < 0 || searchSpaceEndY >= _halfMatrixSize * 2) {
	    	    Belvevik.Lumberjack.Logger.LogUi( Belvevik.Lumberjack.LogLevel.WARN, string.Format("Path Not Found! End Out of range - searchSpaceEndX: {0} - searchSpaceEndY: {1} - halfMatrixSize: {2}", searchSpaceEndX, searchSpaceEndY, _halfMatrixSize));
	    	    return null;
	    	} // if
	    	
	    	if ( searchSpaceX < 0 || searchSpaceX >= _halfMatrixSize * 2 || searchSpaceY < 0 || searchSpaceY >= _halfMatrixSize * 2) {
	    	    Belvevik.Lumberjack.Logger.LogUi( Belvevik.Lumberjack.LogLevel.WARN, string.Format("Path Not Found! Start Out of range - searchSpaceEndX: {0} - searchSpaceEndY: {1} - halfMatrixSize: {2}", searchSpaceEndX, searchSpaceEndY, _halfMatrixSize));
	    	    return null;
	    	} // if
	    	
			// Records whether each endpoint was 0, so that only cells changed here are put back
			// after the search.
			bool startTileIsReachable = ( _searchMatrix[searchSpaceX][searchSpaceY] == 0 );
			bool endTileIsReachable = ( _searchMatrix[searchSpaceEndX][searchSpaceEndY] == 0 );
	
			if ( endTileIsReachable ) {
				// Endpoints that were 0 are set to 1 for the duration of the search; endpoints
				// already 1 are left untouched.
				_searchMatrix[searchSpaceEndX][searchSpaceEndY] = 1;
			} // if
			
			if ( startTileIsReachable ) {
				_searchMatrix[searchSpaceX][searchSpaceY] = 1;
			} // if
			
			PathFinderResult rawPath = _pathFinder.FindPath( new MapPoint(searchSpaceX, searchSpaceY), new MapPoint(searchSpaceEndX, searchSpaceEndY)); 
			
			// Restores the endpoints so the grid returns to its populated state for the next
			// query.
			if ( startTileIsReachable ) {
				_searchMatrix[searchSpaceX][searchSpaceY] = 0;
			} // if
			
			if ( endTileIsReachable ) {
				_searchMatrix[searchSpaceEndX][searchSpaceEndY] = 0;
			} // if
			
			return rawPath;
	    } 
	    
		// Reached when PopulatePathfindingMatrix has never run, because the pathfinder is only
		// created there.
		return null;
	}
}
