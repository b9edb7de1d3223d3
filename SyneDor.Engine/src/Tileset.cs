/*
 * Cuts a tileset image into a 3x3 grid of 60 px tiles, each keyed by the edges it faces, with
 * Center in every key. GetTile returns the plain centre tile for any combination not in the grid,
 * for example Left|Right|Center.
 */
using System;
using System.Collections.Generic;

namespace SyneDor.Engine {
	/// <summary>
	/// Each facing is a separate bit so they can be combined with |.
	/// </summary>
	[System.Flags]
	public enum TilesetFacing {
		Left =   0b00010,
		Right =  0b00100,
		Top =    0b01000,
		Bottom = 0b10000,
		Center = 0b00001,
	}

	public class Tileset {
		private Dictionary<TilesetFacing, Background> Tiles;

		public Tileset(Background back) {
			Tiles = new Dictionary<TilesetFacing, Background>();
			// Columns 0, 60 and 120 map to Left, none and Right; rows 0, 60 and 120 map to Top,
			// none and Bottom.
			Tiles[TilesetFacing.Left | TilesetFacing.Top | TilesetFacing.Center] = Background.Clone(back, 0, 0, 60, 60);
			Tiles[                     TilesetFacing.Top | TilesetFacing.Center] = Background.Clone(back, 60, 0, 60, 60);
			Tiles[TilesetFacing.Right | TilesetFacing.Top | TilesetFacing.Center] = Background.Clone(back, 120, 0, 60, 60);
			Tiles[TilesetFacing.Left | TilesetFacing.Center] = Background.Clone(back, 0, 60, 60, 60);
			Tiles[TilesetFacing.Center] = Background.Clone(back, 60, 60, 60, 60);
			Tiles[TilesetFacing.Right | TilesetFacing.Center] = Background.Clone(back, 120, 60, 60, 60);
			Tiles[TilesetFacing.Left | TilesetFacing.Bottom | TilesetFacing.Center] = Background.Clone(back, 0, 120, 60, 60);
			Tiles[                     TilesetFacing.Bottom | TilesetFacing.Center] = Background.Clone(back, 60, 120, 60, 60);
			Tiles[TilesetFacing.Right | TilesetFacing.Bottom | TilesetFacing.Center] = Background.Clone(back, 120, 120, 60, 60);
		}

		public Background GetTile(TilesetFacing facing) {
			if (Tiles.ContainsKey(facing)) {
				return Tiles[facing];
			}
			return Tiles[TilesetFacing.Center];
		}
	}
}
