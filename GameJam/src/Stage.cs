/*
 * Builds one arena from a level image picked at random. Each of the 27x15 pixels maps to a
 * 60-pixel cell: black becomes ground, and coloured markers add spawn points for the players and
 * orbs. The sky background and the ground tiles are drawn once into a cached screen-sized image,
 * which Draw copies each frame. IsTile is the grid query that collision and tile-edge picking both
 * use.
 */
using System;
using System.Collections.Generic;
using SyneDor.Engine;

namespace GameJam
{
    public class Stage : GameObject
    {

        ImageData StageImage;
        /// <summary>
        /// Indexed [x, y]. A cell stays TILE_AIR unless the level image marks it as ground;
        /// TILE_STONE is never set here.
        /// </summary>
        internal int[,] tiles;

        private Background BackgroundImageCache;

        public Vector2 P1Spawn;
        public Vector2 P2Spawn;

        public const int TILE_AIR = 0;
        public const int TILE_GROUND = 1;
        public const int TILE_STONE = 2;

        protected override void OnStart()
        {
            BackgroundImageCache = new Background(Program.SCREEN_RES_X, Program.SCREEN_RES_Y);
            // Redirects drawing into the cache, so everything drawn in the rest of OnStart ends up
            // in BackgroundImageCache.
            Graphics.SetTarget(BackgroundImageCache);
            Graphics.DrawImage(Resources.Background, Vector2.Zero, new Vector2(Program.SCREEN_RES_X, Program.SCREEN_RES_Y));

            string[] stages = new[] { "level1.png", "level2.png", "level3.png", "level4.png" };
            string stage = Calc.Random.Choose(stages);

            StageImage = ImageData.FromStream(AssetStream.OpenStream(Resources.Path + stage));
            // Default player spawns, used when the image has no player marker. A marker found
            // later in the scan replaces them.
            P1Spawn = new Vector2(5, 3) * 60f;
            P2Spawn = new Vector2(22, 3) * 60f;
            tiles = new int[27, 15];
            for (int x = 0; x < 27; x++)
            {
                for (int y = 0; y < 15; y++)
                {
                    // Any colour not listed below leaves the cell as air.
                    uint color = (uint)StageImage.GetPixel(x, y);
                    switch (color)
                    {
                        case 0xFF000000:
                            {
                                tiles[x, y] = TILE_GROUND;
                                break;
                            }
                        case 0xFF00FF00:
                            {
                                // Spawn points are cell centres, so cell (3, 4) gives (210, 270).
                                Spawns.Add(new Vector2(x, y) * 60f + Vector2.One * 30);
                                break;
                            }
                        case 0xFF0000FF:
                            {
                                OrbSpawns.Add(new Vector2(x, y) * 60f + Vector2.One * 30);
                                break;
                            }
                        case 0xFFFF00FF:
                            {
                                // Player markers also go into the general Spawns list.
                                P1Spawn = new Vector2(x, y) * 60f + Vector2.One * 30;
                                Spawns.Add(P1Spawn);
                                break;
                            }
                        case 0xFFFF0000:
                            {
                                P2Spawn = new Vector2(x, y) * 60f + Vector2.One * 30;
                                Spawns.Add(P2Spawn);
                                break;
                            }
                    }
                }
            }
            for (int x = 0; x < 27; x++)
            {
                for (int y = 0; y < 15; y++)
                {
                    var tile = tiles[x, y];
                    if (tile == TILE_GROUND)
                    {
                        var f = TilesetFacing.Center;
                        // Each neighbour that is not ground adds an exposed edge to the facing.
                        // Off-grid neighbours count as ground, so border tiles show no edge toward
                        // the screen edge.
                        if (!IsTile(tile, x + 1, y))
                            f |= TilesetFacing.Right;
                        if (!IsTile(tile, x - 1, y))
                            f |= TilesetFacing.Left;
                        if (!IsTile(tile, x, y - 1))
                            f |= TilesetFacing.Top;
                        if (!IsTile(tile, x, y + 1))
                            f |= TilesetFacing.Bottom;
                        Graphics.DrawImage(Resources.Tileset0.GetTile(f), new Vector2(x, y) * 60f, Vector2.One * 60f);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for any coordinate outside the grid, whatever tile is asked for. As a
        /// result, off-grid cells count as air for collision and as ground when tile edges are
        /// picked.
        /// </summary>
        public bool IsTile(int tile, int x, int y)
        {
            if (x < 0)
                return true;
            if (x >= tiles.GetLength(0))
                return true;
            if (y < 0)
                return true;
            if (y >= tiles.GetLength(1))
                return true;
            return tiles[x, y] == tile;
        }


        protected override void OnStop()
        {
        }

        protected override void Update()
        {
        }

        protected override void Draw()
        {
            Graphics.DrawImage(BackgroundImageCache, Vector2.Zero);
        }

        /// <summary>
        /// Filled while OnStart scans the image; MainScene picks orb positions from OrbSpawns.
        /// </summary>
        public List<Vector2> Spawns = new List<Vector2>();
        public List<Vector2> OrbSpawns = new List<Vector2>();
    }
}
