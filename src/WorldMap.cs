/*
 * Draws the world map as four stacked tile layers: room sprites, markers, outlines, and a pulsing
 * overlay for rooms explored in a previous life. All four are built from a WorldMapGrid read from
 * MapAccessor. A cursor, _currentPos, can be moved, set to a quad, or reset to the player's room,
 * and each fixed step the map slides so the cursor cell is centered, while the player indicator
 * stays on the player's cell. Room-switch events explore the player's cell, upgrade pickups reveal
 * map-fragment rooms, and a refresh event redraws the cursor cell's marker.
 */
using UnityEngine;

public class WorldMap : MonoBehaviour
{
	public bool ZoomedOut { get { return _mapZoomedOut; } }
	/// <summary>
	/// Returns null when the cursor is off the grid, which MovePosition allows up to 20 cells
	/// outside it.
	/// </summary>
	public string CurrentHighlightRoomName { get { if ( _grid == null ) return null; if ( _currentPos.X < 0 || _currentPos.Y < 0 || _currentPos.X >= _grid.Width || _currentPos.Y >= _grid.Height ) return null; var coord = _grid.MapCoordAtPos( _currentPos.X, _currentPos.Y ); if ( coord.LevelQuad == null ) return null; return coord.LevelQuad.name; } }
	/// <summary>
	/// Unlike CurrentHighlightRoomName, this yields a quad only for explored cells.
	/// </summary>
	public WorldInfo.LevelQuad CurrentExploredQuad { get { if ( _grid == null ) return null; if ( _currentPos.X < 0 || _currentPos.Y < 0 || _currentPos.X >= _grid.Width || _currentPos.Y >= _grid.Height ) return null; var coord = _grid.MapCoordAtPos( _currentPos.X, _currentPos.Y ); if ( !coord.Explored ) return null; return coord.LevelQuad; } }

	// Use this for initialization
	private void Start()
	{
		_grid = MapAccessor.GetComponent<MapAccessor>().MapGrid;
		// The fade in FixedUpdate changes this shared material, so it affects every renderer that
		// uses it.
		_overlayMat = PrevExploredOverlayRenderer.GetComponent<Renderer>().sharedMaterial;

		if ( _grid != null )
		{
			// Arrays are indexed [x, y], matching the order GetMapCoord takes.
			int[,] sprites = new int[_grid.Width, _grid.Height];
			int[,] markers = new int[_grid.Width, _grid.Height];
			int[,] outlines = new int[_grid.Width, _grid.Height];
			int[,] overlays = new int[_grid.Width, _grid.Height];

			for ( int x = 0; x < _grid.Width; x++ )
			{
				for ( int y = 0; y < _grid.Height; y++ )
				{
					sprites[x, y] = getSpriteIndex( x, y );
					markers[x, y] = getMarkerIndex( x, y );
					outlines[x, y] = getOutlineIndex( x, y );
					overlays[x, y] = getOverlayIndex( x, y );
				}
			}

			MapRenderer.CreateMapWithGrid( sprites );
			MarkerRenderer.CreateMapWithGrid( markers );
			OutlineRenderer.CreateMapWithGrid( outlines );
			PrevExploredOverlayRenderer.CreateMapWithGrid( overlays );
			// Explores the starting room and snaps the view to it before any events arrive.
			UpdatePosition( null );
			MapRenderer.transform.SetLocalPosition2D( _target );

			// Listeners are registered only when a grid exists.
			GlobalEvents.Listen( "ROOM_SWITCH", this, this.UpdatePosition );
			GlobalEvents.Listen( "upgrade_pickup", this, onUpgradePickup );
			GlobalEvents.Listen( REFRESH_MARKER_EVENT, this, onRefreshMapMarker );
		}
	}

	private void FixedUpdate()
	{
		// The overlay alpha bounces between 0 and 1 at PrevExploredOverlayFadeSpeed per second,
		// flipping direction on the step that comes within one delta of the end. For example,
		// speed 1 with 0.02s steps takes 50 steps each way.
		float delta = ( PrevExploredOverlayFadeSpeed * Time.fixedDeltaTime );
		Color color = _overlayMat.color;

		if ( _fadingIn )
		{
			if ( ( 1f - color.a ) < delta )
				_fadingIn = false;
			color.a = MathExtensions.Approach( color.a, 1f, delta );
		}
		else
		{
			if ( color.a < delta )
				_fadingIn = true;
			color.a = MathExtensions.Approach( color.a, 0f, delta );
		}

		_overlayMat.color = color;

		// Slides at a constant LerpSpeed units per second toward _target.
		MapRenderer.transform.SetLocalPosition2D(Vector2.MoveTowards( MapRenderer.transform.localPosition, _target, ( LerpSpeed * Time.fixedDeltaTime ) ) );
	}

	/// <summary>
	/// Zooming swaps both the camera size and its render target.
	/// </summary>
	public void ZoomMapToggle()
	{
		if ( _mapZoomedOut )
		{
			_mapZoomedOut = false;
			MapCamera.orthographicSize = DefaultMapZoom;
			MapCamera.targetTexture = DefaultMapTexture;
		}
		else
		{
			_mapZoomedOut = true;
			MapCamera.orthographicSize = ZoomedOutMapZoom;
			MapCamera.targetTexture = BigMapTexture;
		}
	}

	public void UpdatePosition( EventNotifier.Event e )
	{
		ResetPosition();

		// The tile is redrawn only when Explore returns true.
		if ( _grid.Explore( _currentPos.X, _currentPos.Y ) )
			updateTile( _currentPos.X, _currentPos.Y );
	}

	public void MovePosition( int xAmt, int yAmt )
	{
		if ( _grid != null )
		{
			// The cursor may leave the grid by up to MAX_OUTER_BOUNDS cells on each side; for
			// example, width 10 allows X from -20 to 30.
			_currentPos.X = Mathf.Clamp( _currentPos.X + xAmt, -MAX_OUTER_BOUNDS, _grid.Width + MAX_OUTER_BOUNDS );
			_currentPos.Y = Mathf.Clamp( _currentPos.Y + yAmt, -MAX_OUTER_BOUNDS, _grid.Height + MAX_OUTER_BOUNDS );

			setGridPos( _currentPos.X, _currentPos.Y );
			// The indicator is placed again at the stored player cell, which cursor moves do not
			// change.
			setPlayerPos( -_playerPos.X, -_playerPos.Y );
		}
	}

	public void SelectQuad( WorldInfo.LevelQuad quad )
	{
		if ( _grid != null )
		{
			var position = _grid.PositionForQuad( quad );

			_currentPos.X = position.X;
			_currentPos.Y = position.Y;

			setGridPos( _currentPos.X, _currentPos.Y );
			setPlayerPos( -_playerPos.X, -_playerPos.Y );
		}
	}

	public void ResetPosition()
	{
		if ( _grid != null )
		{
			var coord = MapAccessor.GetComponent<MapAccessor>().CurrentCoord;

			// The cursor and the player cell both come from MapAccessor's current coordinate.
			_playerPos = _currentPos = coord.Position;

			setGridPos( _currentPos.X, _currentPos.Y );
			setPlayerPos( -_playerPos.X, -_playerPos.Y );
			MapRenderer.transform.SetLocalPosition2D( _target );
		}
	}

	public void RefreshMarkerIndex()
	{
		if (	_grid != null
			&&	_currentPos.X >= 0
			&&	_currentPos.X < _grid.Width
			&&	_currentPos.Y >= 0
			&&	_currentPos.Y < _grid.Height )
		{
			MarkerRenderer.SetSpriteIndexForTile( _currentPos.X, _currentPos.Y, getMarkerIndex( _currentPos.X, _currentPos.Y ) );
		}
	}

	public void Mark()
	{
		if (	_grid != null
			&&	_currentPos.X >= 0
			&&	_currentPos.X < _grid.Width
			&&	_currentPos.Y >= 0
			&&	_currentPos.Y < _grid.Height )
		{
			_grid.Mark( _currentPos.X, _currentPos.Y );

			MarkerRenderer.SetSpriteIndexForTile( _currentPos.X, _currentPos.Y, getMarkerIndex( _currentPos.X, _currentPos.Y ) );
		}
	}

	public void UnMark()
	{
		if (	_grid != null
			&&	_currentPos.X >= 0
			&&	_currentPos.X < _grid.Width
			&&	_currentPos.Y >= 0
			&&	_currentPos.Y < _grid.Height )
		{
			_grid.UnMark( _currentPos.X, _currentPos.Y );

			MarkerRenderer.SetSpriteIndexForTile( _currentPos.X, _currentPos.Y, getMarkerIndex( _currentPos.X, _currentPos.Y ) );
		}
	}

	public bool IsQuadExplored( WorldInfo.LevelQuad quad )
	{
		var mapCoord = _grid.MapCoordForLevelQuad( quad );

		return mapCoord.Explored;
	}

	private void setGridPos( int x, int y )
	{
		// Centers the cell on the map origin. For example, x = 2 with tile size 1 gives a target
		// of -2.5, shifting the map so that cell's center sits at 0.
		_target.x = -( x + 0.5f ) * MapRenderer.TileRenderSize;
		_target.y = -( y + 0.5f ) * MapRenderer.TileRenderSize;
	}

	private void setPlayerPos( int x, int y )
	{
		// Callers pass negated coordinates, which the -x here cancels. For example, player cell
		// (3,1) at tile size 1 puts the indicator at (3.5, 1.5), that cell's center.
		float halfTile = ( MapRenderer.TileRenderSize  / 2 );
		PlayerIndicator.SetLocalPosition2D( ( -x * MapRenderer.TileRenderSize ) + halfTile, ( -y * MapRenderer.TileRenderSize ) + halfTile );
	}

	private int getSpriteIndex( int x, int y )
	{
		var mapCoord = _grid.GetMapCoord( x, y );

		// Index 0 is used for no quad, a zero map_sprite, or no recorded state. Explored rooms
		// take precedence and use 3 plus map_color (color 2 gives 5), then revealed gives 1 and
		// explored in a previous life gives 2.
		if ( mapCoord.LevelQuad == null || mapCoord.LevelQuad.map_sprite == 0 )
			return 0;

		if ( mapCoord.Explored )
			return ( 3 + mapCoord.LevelQuad.map_color );
		else if ( mapCoord.Revealed )
			return 1;
		else if ( mapCoord.ExploredPrevLife )
			return 2;
		else
			return 0;
	}

	private int getMarkerIndex( int x, int y )
	{
		var mapCoord = _grid.GetMapCoord( x, y );

		if ( mapCoord.LevelQuad != null )
		{
			// Save points give 11 when explored and either no data is loaded, the unlock key is
			// empty, or its switch is set. Otherwise they give 13, including revealed but
			// unexplored ones. Explored merchants give 12, and every other cell keeps the grid's
			// own marker index.
			if ( ( mapCoord.Revealed || mapCoord.Explored ) && mapCoord.LevelQuad.save_point )
			{
				if ( mapCoord.Explored && ( !SaveData.DataLoaded || mapCoord.LevelQuad.save_unlock_key.IsEmpty() || GlobalStats.GetSwitchState( mapCoord.LevelQuad.save_unlock_key ) ) )
					return 11;
				else
					return 13;
			}

			if ( mapCoord.Explored && mapCoord.LevelQuad.merchant )
				return 12;
		}

		return mapCoord.MarkerIndex;
	}

	private int getOutlineIndex( int x, int y )
	{
		var mapCoord = _grid.GetMapCoord( x, y );

		// The outline uses the quad's map_sprite once the cell is revealed or was explored in a
		// previous life.
		if ( !( mapCoord.Revealed || mapCoord.ExploredPrevLife ) || mapCoord.LevelQuad == null )
			return 0;

		return mapCoord.LevelQuad.map_sprite;
	}

	private int getOverlayIndex( int x, int y )
	{
		var mapCoord = _grid.GetMapCoord( x, y );

		// The overlay is 1 only for previous-life cells with a sprite that are not revealed in
		// this life.
		if ( mapCoord.Revealed || !mapCoord.ExploredPrevLife || mapCoord.LevelQuad == null || mapCoord.LevelQuad.map_sprite == 0 )
			return 0;

		return 1;
	}

	private void updateTile( int x, int y )
	{
		MapRenderer.SetSpriteIndexForTile( x, y, getSpriteIndex( x, y ) );
		MarkerRenderer.SetSpriteIndexForTile( x, y, getMarkerIndex( x, y ) );
		OutlineRenderer.SetSpriteIndexForTile( x, y, getOutlineIndex( x, y ) );
		PrevExploredOverlayRenderer.SetSpriteIndexForTile( x, y, getOverlayIndex( x, y ) );
	}

	private void onUpgradePickup( EventNotifier.Event e )
	{
		if ( _grid == null )
			return;

		var ev = e as UpgradePickupEvent;

		// Only upgrades carrying a MapFragment reveal rooms, and room names with no quad are
		// skipped.
		if ( ev.UpgradeType != null && ev.UpgradeType.MapFragment != null )
		{
			foreach ( string roomName in ev.UpgradeType.MapFragment.RoomsToReveal )
			{
				var quad = WorldInfoWrapper.GetLevelQuadForRoomName( roomName );

				if ( quad != null )
				{
					var coord = _grid.MapCoordForLevelQuad( quad );

					// A tile is redrawn only when Reveal returns true.
					if ( _grid.Reveal( coord.Position.X, coord.Position.Y ) )
						updateTile( coord.Position.X, coord.Position.Y );
				}
			}
		}
	}

	private void onRefreshMapMarker( EventNotifier.Event e )
	{
		RefreshMarkerIndex();
	}

	public GameObject MapAccessor;
	public TileRenderer MapRenderer;
	public TileRenderer MarkerRenderer;
	public TileRenderer OutlineRenderer;
	public TileRenderer PrevExploredOverlayRenderer;

	public Transform PlayerIndicator;

	public Camera MapCamera;
	public Camera MinimapCamera;

	public RenderTexture DefaultMapTexture;
	public RenderTexture BigMapTexture;

	public float PrevExploredOverlayFadeSpeed = 1.0f;

	public float LerpSpeed = 1.0f;

	public float DefaultMapZoom = 4.5f;
	public float ZoomedOutMapZoom = 9.0f;

	public const string REFRESH_MARKER_EVENT = "RE_MAP_MARK";
	private WorldMapGrid _grid;

	private IntegerVector _currentPos;
	private IntegerVector _playerPos;

	private Material _overlayMat;

	private bool _fadingIn = false;

	private Vector2 _target;

	private bool _mapZoomedOut = false;

	private const int MAX_OUTER_BOUNDS = 20;
}
