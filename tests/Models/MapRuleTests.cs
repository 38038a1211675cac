/*
 * Tests the client's world-map rules, mostly against a StandIn game server: coordinate scaling,
 * rectangle bounds, travel range and region lookup, path finding, a map panel's icon, and merging
 * a map update. Each StandIn sits in a using block, so its listener and server stop when the test
 * ends. The path and update tests load the player's realm through it first. The update test swaps
 * StandIn.Change so that one sync receives an edited answer and the next shows what the client
 * sends back.
 */
using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Resources = UnityEngine.Resources;
using Xunit;
using Client = Belvevik.Tests.Requests.Client;

namespace Belvevik.Tests.Models
{
    // What the client works out for the world map jobs: map coordinates, range, the path finder, tile updates.
    public class MapRuleTests
    {
        [Fact]
        public void TilesScaleToChunksRegionsAndWorldsRoundingDownAlsoBelowZero()
        {
            using (new StandIn()) // chunks of 16 tiles, regions of 64, worlds of 256
            {
                // Each axis is divided and floored: 63/16 is 3.9, which gives 3, and 64/16 gives
                // 4.
                Assert.Equal(new MapPoint(3, 4), MapUtils.TileToChunk(new MapPoint(63, 64)));
                Assert.Equal(new MapPoint(-1, 2), MapUtils.TileToRegion(new MapPoint(-1, 130)));
                // Flooring is not truncation: -257/256 is about -1.004 and gives -2, while
                // -256/256 is exactly -1.
                Assert.Equal(new MapPoint(-2, -1), MapUtils.TileToWorld(new MapPoint(-257, -256)));
                // A world is 256/64 = 4 regions wide, so 3/4 floors to 0 and 4/4 gives 1.
                Assert.Equal(new MapPoint(0, 1), MapUtils.RegionToWorld(new MapPoint(3, 4)));
            }
        }

        [Fact]
        public void ARectHoldsTheTilesFromItsLeftAndTopUpToButNotIncludingItsRightAndBottom()
        {
            MapRect rect = MapRect.FromLTRB(10, 20, 15, 30);

            // Width and height are right minus left (15-10 = 5) and bottom minus top (30-20 = 10).
            Assert.Equal(new MapRect(10, 20, 5, 10), rect);
            Assert.True(rect.Contains(10, 20) && rect.Contains(14, 29));
            Assert.False(rect.Contains(15, 29) || rect.Contains(14, 30) || rect.Contains(9, 20));
        }

        [Fact]
        public void OurRegionIsFoundAmongTheOpenOnesAndRangeIsACircleAroundOurKingdom()
        {
            using (new StandIn()) // max travel distance 60; open regions (0,0), (1,0), (0,1), (1,1)
            {
                WorldMapService map = Client.Service<WorldMapService>();
                MapPoint home = Client.Model<Kingdom>().Location;

                // 36² + 48² = 3600 = 60², so a tile exactly at the maximum distance counts as in
                // range.
                Assert.True(map.IsTileInRange(home.X + 36, home.Y + 48));
                // 36² + 49² = 3697, which is past 3600, so this tile is out of range.
                Assert.False(map.IsTileInRange(home.X + 36, home.Y + 49));
                Assert.Equal(MapUtils.TileToRegion(home), map.GetRegionLocation(map.GetOurRegionId()));
                // With the regions listed as (0,0), (1,0), …, id 1 is region (1,0), so local (5,6)
                // becomes (64+5, 6).
                Assert.Equal(new MapPoint(69, 6), map.CoordsToGlobal(1, 5, 6));
                Assert.Null(map.GetRegionLocation(4));
            }
        }

        [Fact]
        public void ThePathFinderStepsAroundSceneryOverOpenGround()
        {
            using (StandIn game = new StandIn())
            {
                RealmData realm = game.LoadRealm();
                // The rock is picked with both horizontal neighbours and all three tiles above it
                // empty, so there is a free detour over its top.
                Tile rock = realm.StaticTiles.First(t => t != null && t.IsEnvironment()
                    && new[] { (-1, 0), (1, 0), (0, -1), (1, -1), (-1, -1) }.All(d => realm.GetTile(t.X + d.Item1, t.Y + d.Item2) == null));
                PathSystemManager paths = new PathSystemManager();
                paths.PopulatePathfindingMatrix(realm, new MapPoint(game.Me.X, game.Me.Y));

                // The straight line runs through the rock, so the path must go diagonally up to
                // the tile above the rock and then diagonally down.
                PathFinderResult path = paths.FindPathBetweenTiles(new MapPoint(rock.X - 1, rock.Y), new MapPoint(rock.X + 1, rock.Y));

                Assert.Equal(3, path.Nodes.Count);
                // Path nodes are matrix-relative, so adding MatrixTopLeft gives map coordinates
                // for comparing with the rock.
                Assert.DoesNotContain(path.Nodes, n => n.X + paths.MatrixTopLeft.X == rock.X && n.Y + paths.MatrixTopLeft.Y == rock.Y);
                // Two diagonal steps cost √2 each; the check is precise to 4 decimal places.
                Assert.Equal(2 * 1.41421356f, path.Length, 4);
            }
        }

        [Fact]
        public void AMapPanelOpenedWithAnIconShowsIt()
        {
            Belvevik.Tests.Behaviour.Plumbing.FreshEngine();
            Belvevik.Host.Placeholders.RegisterPrefabs(System.IO.Path.Combine(EngineLoop.ResourcesRoot, "prefabs.json"));
            MapBackgroundPanel panel = Object.Instantiate(Resources.Load<GameObject>("MapBackgroundPanel")).GetComponent<MapBackgroundPanel>();

            panel.Init(Object.Instantiate(Resources.Load<GameObject>("ArmyMarkerIncomingAttack")).GetComponent<ArmyMarkerIncomingAttack>(), null,
                MapBackgroundPanel.ExtraInfoAlignment.APPEAR_ON_RIGHT, MapBackgroundPanel.BackgroundType.WARNING, "badge-incoming");

            UISprite icon = Belvevik.Tests.WorldMap.MapGame.Field<UISprite>(panel, "_icon");
            Assert.True(icon.gameObject.activeSelf);
            Assert.Equal("badge-incoming", icon.spriteName);
        }

        [Fact]
        public void AMapUpdateReplacesOnlyTheTilesOfItsChunksAndTheNextRequestSaysWhenItWas()
        {
            using (StandIn game = new StandIn())
            {
                RealmData realm = game.LoadRealm();
                Tile gone = realm.DynamicTiles.First(t => t != null);
                MapPoint chunk = MapUtils.TileToChunk(gone.Point);
                Tile kept = realm.DynamicTiles.First(t => t != null && !MapUtils.TileToChunk(t.Point).Equals(chunk));
                // This walks the chunk's 256 tiles row by row (column i%16, row i/16) and takes
                // the first empty one. For example, i=17 gives (chunk.X*16+1, chunk.Y*16+1).
                MapPoint free = Enumerable.Range(0, 256).Select(i => new MapPoint(chunk.X * 16 + i % 16, chunk.Y * 16 + i / 16))
                    .First(p => realm.GetTile(p) == null);
                string update = "{\"tiles\":[{\"x\":" + free.X + ",\"y\":" + free.Y + ",\"type\":1,\"user_id\":\"newcomer\"}],"
                    + "\"updated_chunks\":[{\"x\":" + chunk.X + ",\"y\":" + chunk.Y + "}],\"timestamp\":\"2030-01-01 00:00:00.000\"}";
                // Only the first sync gets the injected map_state; resetting Change lets the
                // second sync's request show the remembered timestamp.
                game.Change = (path, answer) => { answer["map_state"] = JObject.Parse(update); return answer; };
                game.Sync();
                game.Change = (path, answer) => answer;
                game.Sync();

                // The removed tile lies in the updated chunk but is absent from the update's tile
                // list.
                Assert.Null(realm.GetTile(gone.Point));
                Assert.Equal("newcomer", realm.GetTile(free).KingdomTileData.UserId);
                // The tile in another chunk must be the very same object, not a reloaded copy.
                Assert.Same(kept, realm.GetTile(kept.Point));
                JToken sent = JObject.Parse(game.Front.Requests.Last().Body)["map_state"];
                Assert.Equal(("mr:0:0", "2030-01-01 00:00:00.000"), ((string)sent["region_id"], (string)sent["last_updated"]));
            }
        }
    }
}
