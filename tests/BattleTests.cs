/*
 * Drives the battle through the stub host: each test builds a fresh GameMain, runs one frame, then
 * feeds mouse presses and frames and checks the model, the clones found by name, and the lines
 * written to the console. Console output is captured for the whole test and restored in Dispose,
 * which also destroys GameMain. Count matches whole lines of that log, so sounds and animations
 * are checked by how often they were logged. Board indices follow row × 5 + column, so tile (2, 2)
 * is index 12.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Play;
using Play.Scene.Impl.Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test enters the battle through GameMain, as the host loads it, and drives it by frames
    /// and the mouse; the camera sees tile (row r, column c) at screen (320 + 100(c - 2), 480 + 100(r - 2)).
    /// </summary>
    public class BattleTests : IDisposable
    {
        /// <summary>
        /// Wait turns seconds into whole frames of this length: Wait(0.5f) runs 15 frames, and
        /// Wait(0.17f) gives 5.1, which rounds to 5.
        /// </summary>
        private const float FRAME = 1 / 30f;

        private GameObject mMain;
        private StringWriter mOutput = new StringWriter();
        private TextWriter mConsole = Console.Out;

        public BattleTests()
        {
            // The scene list is static, so the camera made by the first test is kept for later
            // ones. A 960-pixel height with orthographic size 4.8 gives 960 / 9.6 = 100 pixels per
            // world unit.
            if (Camera.main == null)
            {
                Screen.SetResolution(640, 960, false);
                GameObject camera = new GameObject("Main Camera");
                camera.transform.position = new Vector3(0, 10, 0);
                camera.AddComponent<Camera>().orthographicSize = 4.8f;
            }
            // Output is redirected before entering the battle, so the log holds only lines written
            // during this test.
            Console.SetOut(mOutput);
            EnterBattle();
        }

        public void Dispose()
        {
            // Destroying the root also destroys its children at once in the stub, so the next test
            // starts without this battle's objects.
            UnityEngine.Object.Destroy(mMain);
            Console.SetOut(mConsole);
        }

        private BattleScene Scene
        {
            get { return mMain.GetComponent<GameMain>().Scene; }
        }

        private BattleModel Model
        {
            get { return Scene.Model; }
        }

        private void EnterBattle()
        {
            mMain = new GameObject("GameMain");
            mMain.AddComponent<GameMain>();
            // The first frame runs Start on every behaviour not yet started, ahead of its Update.
            Host.Frame(FRAME);
        }

        private void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FRAME); i > 0; i--)
            {
                Host.Frame(FRAME);
            }
        }

        private static Vector3 OnScreen(int row, int column)
        {
            // Tile (2, 2) is the screen middle (320, 480), and each step is 100 pixels; for
            // example (0, 4) gives (520, 280).
            return new Vector3(320 + 100 * (column - 2), 480 + 100 * (row - 2), 0);
        }

        private void Touch(Vector3 position, bool held)
        {
            Host.SetMouse(position, held);
            Host.Frame(FRAME);
        }

        /// <summary>
        /// A press frame followed by a release frame at the same spot.
        /// </summary>
        private void Tap(int row, int column)
        {
            Touch(OnScreen(row, column), true);
            Touch(OnScreen(row, column), false);
        }

        private static Transform[] Shown(string name)
        {
            // Only objects active in the hierarchy are found; clones are matched by their full
            // name, including the (Clone) suffix.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == name).ToArray();
        }

        private int Count(string line)
        {
            // Matches whole lines only, so a looped sound logged with " (loop)" is counted apart
            // from the plain line.
            return mOutput.ToString().Split(Environment.NewLine).Count(l => l == line);
        }

        [Fact]
        public void TapWalksTheCharacterToTheTileOrShowsTheTipWhenNoPathLeadsThere()
        {
            Tap(2, 4);
            Assert.Equal(1, Count("sound: audio/sound_click"));
            Assert.Single(Shown("effect_click(Clone)"));
            Wait(1);
            Assert.Equal(Model.GetPosition(2, 4), Model.TargetPosition);
            // After one second the character stands on top of (2, 4), turned 90 degrees about the
            // up axis.
            Assert.Equal(Scene.GetTop(Model.GetPosition(2, 4)), Scene.Player.position);
            Assert.Equal(Quaternion.AngleAxis(90, Vector3.up), Scene.Player.rotation);
            Assert.Empty(Shown("effect_click(Clone)"));

            // A height of 2 cannot be climbed from 0, as the path test shows, so (0, 4) cannot be
            // reached and the target stays at (2, 4).
            Model.Grid[Model.GetPosition(0, 4)] = 2;
            Tap(0, 4);
            Assert.Equal(1, Count("sound: audio/sound_clickfail"));
            Assert.Single(Shown("Tips"));
            Wait(1);
            Assert.Equal(Model.GetPosition(2, 4), Model.TargetPosition);
        }

        [Fact]
        public void PreviewFollowsTheCharacterThenBricksDropOnTheWarnedTiles()
        {
            // One review, warning, pillar and drop clone is expected for each cell of the shape.
            int cells = Model.Shape.indices.Length;
            Tap(2, 3);
            Wait(0.5f);
            Assert.Equal(cells, Shown("review(Clone)").Length);
            Assert.Equal(Scene.GetTop(Model.GetPosition(2, 3)), Shown("focus(Clone)").Single().position);

            Wait(1.6f);
            Assert.Empty(Shown("review(Clone)"));
            // The positions are sorted by their printed form, so the pillars can be compared with
            // them element by element below.
            Vector3[] warnings = Shown("warning(Clone)").Select(t => t.position).OrderBy(p => p.ToString()).ToArray();
            Assert.Equal(cells, warnings.Length);
            Assert.Equal(1, Count("sound: audio/sound_warning (loop)"));
            Assert.Equal(0, Count("sound stop: audio/sound_warning"));

            Tap(0, 0);
            Wait(2.3f);
            Assert.Equal(1, Count("sound stop: audio/sound_warning"));
            Assert.Equal(1, Count("sound: audio/sound_bomb"));
            Assert.Empty(Shown("warning(Clone)"));
            Assert.Equal(warnings, Shown("pillar(Clone)").Select(t => t.position).OrderBy(p => p.ToString()));
            Assert.Equal(cells, Shown("drop(Clone)").Length);
            // Each dropped cell raises its tile from 0 to 1, and the character's tile is left at
            // 0.
            Assert.Equal(cells, Model.Grid.Count(height => height == 1));
            Assert.Equal(0, Model.Grid[Model.TargetPosition]);
            Assert.Equal(0, Count("animation: Base Layer.Close"));

            Wait(1.8f);
            // A brick on the character's own tile ends the round, so one Close line and a second
            // stop line are expected.
            Model.AddBricks(new List<int> { Model.TargetPosition });
            Assert.Equal(1, Count("animation: Base Layer.Close"));
            Assert.Equal(2, Count("sound stop: audio/sound_warning"));
            Assert.Empty(Shown("warning(Clone)"));
        }

        [Fact]
        public void PanelPreviewsTheShapeAroundItsCentreShowsTheLevelAndFadesTheTip()
        {
            // Cells (0, 0), (0, 1), (0, 2) and (1, 1) are expected at x = 32 × (column − 1) and y
            // = 32 × row − 16; for example, (1, 1) lies at (0, 16).
            Model.Shape = new BrickShape(2, 3, 3, new GridIndex(0, 0), new GridIndex(0, 1), new GridIndex(0, 2), new GridIndex(1, 1));
            Model.Dispatch(BattleModelEvent.ShapeUpdate, null);
            Vector3[] cells = { new Vector3(-32, -16, 0), new Vector3(0, -16, 0), new Vector3(32, -16, 0), new Vector3(0, 16, 0) };
            Assert.Equal(cells, Shown("Brick(Clone)").Select(t => t.localPosition));
            // The Star sits on cell (1, 1), at (0, 16, 0).
            Assert.Equal(cells[3], Shown("Star").Single().position);

            Model.Grid[Model.GetPosition(2, 1)] = 1;
            Tap(2, 1);
            Wait(0.5f);
            Assert.Equal("1", Shown("TxtLevel").Single().GetComponent<Text>().text);

            // A height of 3 is two steps up from the character's height of 1, so the tap fails and
            // shows the tip. It is partly faded after 1.1 s and gone by 1.4 s.
            Model.Grid[Model.GetPosition(2, 0)] = 3;
            Tap(2, 0);
            Wait(1.1f);
            Assert.InRange(Shown("Tips").Single().GetComponent<Text>().color.a, 0.01f, 0.99f);
            Wait(0.3f);
            Assert.Empty(Shown("Tips"));
        }

        [Fact]
        public void TapAfterTheRoundEndsBeginsAFreshOneAndLeavingClearsTheBattle()
        {
            // Left without input for 4.5 s, the round ends on its own with one Close line.
            Wait(4.5f);
            Assert.Equal(1, Count("animation: Base Layer.Close"));
            Tap(0, 0);
            // The tap after the end starts a fresh round, with all heights back to 0, no pillars,
            // and 25 tile groups, one for each tile of the 5 × 5 board.
            Assert.Equal(2, Count("animation: Base Layer.Show"));
            Assert.All(Model.Grid, height => Assert.Equal(0, height));
            Assert.Empty(Shown("pillar(Clone)"));
            Assert.Equal(25, Shown("group(Clone)").Length);
            Wait(0.5f);
            Assert.Equal(Model.GetPosition(2, 2), Model.TargetPosition);

            Tap(2, 3);
            // GameMain is destroyed in the middle of a walk, and every clone the battle made must
            // go with it.
            UnityEngine.Object.Destroy(mMain);
            foreach (string name in new[] { "player(Clone)", "group(Clone)", "review(Clone)", "focus(Clone)", "battlepanel(Clone)" })
            {
                Assert.Empty(Shown(name));
            }
            // Entering again must work as before; this tap logs the second click, and the tap
            // before the destroy logged the first.
            EnterBattle();
            Tap(2, 3);
            Assert.Equal(2, Count("sound: audio/sound_click"));
        }

        [Fact]
        public void PathsClimbOneDropAnyStepOrthogonallyAndGoRoundWalls()
        {
            // Arguments are heights, rows, columns, start and goal. A step up of 1 passes, a step
            // up of 2 fails, and any drop passes.
            Assert.Equal(new List<int> { 0, 1 }, PathUtil.Find(new[] { 0, 1 }, 1, 2, 0, 1));
            Assert.Null(PathUtil.Find(new[] { 0, 2 }, 1, 2, 0, 1));
            Assert.Equal(new List<int> { 0, 1 }, PathUtil.Find(new[] { 5, 0 }, 1, 2, 0, 1));
            // In a 2 × 2 grid, both neighbours of index 0 are at height 2, and no diagonal move to
            // index 3 is taken, so null is expected.
            Assert.Null(PathUtil.Find(new[] { 0, 2, 2, 0 }, 2, 2, 0, 3));
            // The 2 at index 1 forces the way round through the lower row: 0 → 3 → 4 → 5 → 2.
            Assert.Equal(new List<int> { 0, 3, 4, 5, 2 }, PathUtil.Find(new[] { 0, 2, 0, 0, 0, 0 }, 2, 3, 0, 2));
            // When the start equals the goal, the path holds only that index.
            Assert.Equal(new List<int> { 4 }, PathUtil.Find(new int[6], 2, 3, 4, 4));
        }

        [Fact]
        public void EachStepIsCheckedAgainWhenItIsTaken()
        {
            Tap(2, 4);
            // The wall rises after the tap while the hop is under way, so the step into (2, 4) is
            // refused and the character stops at (2, 3).
            Model.Grid[Model.GetPosition(2, 4)] = 2;
            Wait(1);
            Assert.Equal(Model.GetPosition(2, 3), Model.TargetPosition);
            Assert.Equal(Scene.GetTop(Model.GetPosition(2, 3)), Scene.Player.position);
        }

        [Fact]
        public void BrickOnTheHopsTargetEndsTheRoundPastHalfWayOrWithTheLeftTileElseReaimsTheHop()
        {
            Tap(2, 3);
            // Just after the tap, a brick on the hop's target re-aims the hop onto the raised
            // tile, and the round goes on.
            Model.AddBricks(new List<int> { Model.GetPosition(2, 3) });
            Wait(0.5f);
            Assert.Equal(Scene.GetTop(Model.GetPosition(2, 3)), Scene.Player.position);
            Assert.Equal(0, Count("animation: Base Layer.Close"));

            Tap(2, 4);
            Wait(0.17f);
            // Five frames into this hop are expected to be past half-way, so a brick on its target
            // ends the round.
            Model.AddBricks(new List<int> { Model.GetPosition(2, 4) });
            Assert.Equal(1, Count("animation: Base Layer.Close"));

            Tap(2, 2);
            Tap(2, 3);
            // Bricking both the tile being left and the target ends the round as well.
            Model.AddBricks(new List<int> { Model.GetPosition(2, 2), Model.GetPosition(2, 3) });
            Assert.Equal(2, Count("animation: Base Layer.Close"));
        }

        [Fact]
        public void DropShapeIsClampedInsideTheBoardAndItsFocusMarkerLeavesTheCharactersTile()
        {
            // With the character at (2, 4), the three-cell row is expected to lie inside the board
            // at indices 12 to 14. The focus marker is expected on (2, 3), not on the character's
            // tile.
            Model.Shape = new BrickShape(1, 3, 1, new GridIndex(0, 0), new GridIndex(0, 1), new GridIndex(0, 2));
            Tap(2, 4);
            Wait(1);
            Assert.Equal(new[] { 12, 13, 14 }.Select(p => Scene.GetTop(p)), Shown("review(Clone)").Select(t => t.position).OrderBy(p => p.x));
            Assert.Equal(Scene.GetTop(Model.GetPosition(2, 3)), Shown("focus(Clone)").Single().position);
        }

        [Fact]
        public void TapIsCancelledByAMoveOfOver50OrByAZoom()
        {
            Vector3 tile = OnScreen(2, 3);
            Touch(tile, true);
            // A move of 51 pixels while held cancels the tap, and a wheel step while held cancels
            // the following release too, so the character is not moved.
            Touch(tile + new Vector3(0, 51, 0), true);
            Touch(tile + new Vector3(0, 51, 0), false);
            Touch(tile, true);
            Host.SetWheel(1);
            Touch(tile, true);
            Touch(tile, false);
            Wait(0.5f);
            Assert.Equal(0, Count("sound: audio/sound_click"));
            Assert.Equal(Model.GetPosition(2, 2), Model.TargetPosition);

            Touch(tile, true);
            // A move of 40 pixels stays within the limit, so the tap on (2, 3) still counts.
            Touch(tile + new Vector3(0, 40, 0), true);
            Touch(tile + new Vector3(0, 40, 0), false);
            Wait(0.5f);
            Assert.Equal(Model.GetPosition(2, 3), Model.TargetPosition);
        }
    }
}
