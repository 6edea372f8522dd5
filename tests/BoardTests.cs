/*
 * Checks the word board: DotBoardModel directly for layout parsing and word search, then the
 * WordGame scene driven by drag and tap commands through Game, read back from printed events and
 * the Show screen. Drag tiles are column,row pairs, with rows counted up from the bottom, as the
 * layout tests show.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Seven tiles, so the seventh selection change reads LAWSUIT; the drag ends on tile 1,2, the
    /// last position HintCoords gives.
    /// </summary>
    const string Lawsuit = "drag 0,5 1,5 1,4 0,4 0,3 1,3 1,2";

    /// <summary>
    /// Gives the selected letters after each selection change, in order; an empty entry means the
    /// selection was cleared.
    /// </summary>
    static string[] Selections(string printed)
    {
        const string Event = "event: selection changed: ";
        return printed.Split('\n').Where(l => l.StartsWith(Event)).Select(l => l.Substring(Event.Length)).ToArray();
    }

    /// <summary>
    /// The first line lists the words and the rest are rows; CRLF rows come back joined by LF. With
    /// CAT excluded nothing is found, since the O of DOG does not touch its D.
    /// </summary>
    [Fact]
    public void ModelLoadsALayoutAndFindsAListedWord()
    {
        using (new Game())
        {
            var model = new GameObject("Model").AddComponent<DotBoardModel>();
            model.LoadLayout("CAT,DOG\r\nDXG\r\nCAT\r\nOXX");
            Assert.Equal("DXG\nCAT\nOXX\n", model.ToString());
            Assert.True(model.CanFindOne(new List<string>()));
            Assert.Equal("CAT", model.GetFoundWord());
            Assert.False(model.CanFindOne(new List<string> { "CAT" }));
        }
    }

    /// <summary>
    /// Spaces are empty cells. From the bottom-left C, the A to its right leads only to X, so the
    /// search must back out and take the A above.
    /// </summary>
    [Fact]
    public void WordSearchTriesTheNextNeighbourWhenABranchLeadsNowhere()
    {
        using (new Game())
        {
            var model = new GameObject("Model").AddComponent<DotBoardModel>();
            model.LoadLayout("CAT\nT  \nA  \nCAX");
            Assert.True(model.CanFindOne(new List<string>()));
            Assert.Equal(new[] { new KeyValuePair<int, int>(0, 0), new KeyValuePair<int, int>(0, 1), new KeyValuePair<int, int>(0, 2) },
                model.GetFoundWordCoordinates());
        }
    }

    [Fact]
    public void WordGameOpensTheBuiltInLayoutWhenNoLevelIsChosen()
    {
        using (var game = new Game())
        {
            Assert.Contains("event: puzzle started: n/a", game.Do("scene WordGame"));
            var screen = game.Show().Split('\n');
            Assert.Equal(new[] { "...RO..", "...KL..", ".ATSA..", ".TILR..", ".IREAT.", "VETTNP.", "MOAACO.", "-------", "WODLOIR" }, screen.Take(9));
            Assert.Equal(new[] { "word: L______", "word: ________" }, screen.Skip(15).Take(2));
            Assert.Equal(8, screen.Count(l => l.StartsWith("word: ")));
        }
    }

    [Fact]
    public void DraggingAListedWordRemovesItAndTheTilesAboveFall()
    {
        using (var game = new Game())
        {
            game.Do("scene WordGame");
            Assert.Equal("LAWSUIT", Selections(game.Do(Lawsuit))[6]);
            var screen = game.Show().Split('\n');
            Assert.Equal(new[] { ".AAACO.", "-------", ".TDLOIR", "VICHANA", "MERELTT", "WOMOTDI", "SOEPADA" }, screen.Skip(6).Take(7));
            Assert.Equal(new[] { "word: LAWSUIT", "word: M_______" }, screen.Skip(15).Take(2));
            // Nine words for eight goal containers, the last listed longer than a container's 14 slots.
            GameModel.Instance.dotLayoutLoad = "CAT,DOG,HEN,PIG,COW,YAK,EMU,OWL,ABCDEFGHIJKLMNOP\nXXX\nXXX\nCAT\nXXX";
            // Do would fail on the printed error line. The drag takes CAT from the second row up,
            // which is still recorded, and the long word shows only its first letter.
            var printed = game.DoExpectingError("tap Restart", "drag 0,1 1,1 2,1");
            Assert.Contains("error: NOT ENOUGH LETTER CONTAINERS!", printed);
            Assert.DoesNotContain("Exception", printed);
            Assert.Equal(new[] { "CAT" }, Game.Find<DotBoardManager>().GetWordsFound());
            Assert.Contains("word: A_____________\n", game.Show());
        }
    }

    /// <summary>
    /// Two tiles are too few to be checked, so that drag just clears the selection and leaves the
    /// board as it started.
    /// </summary>
    [Fact]
    public void AWrongWordOfThreeTilesPlaysWrongAndTwoTilesAreJustDeselected()
    {
        using (var game = new Game())
        {
            game.Do("scene WordGame");
            var start = game.Show();
            Assert.Contains("sound: wrong", game.Do("drag 0,0 1,0 2,0"));
            var printed = game.Do("drag 0,0 0,1");
            Assert.DoesNotContain("sound: wrong", printed);
            Assert.Equal("", Selections(printed).Last());
            Assert.Equal(start, game.Show());
        }
    }

    /// <summary>
    /// Stepping back onto 0,0 drops T, and releasing clears the rest.
    /// </summary>
    [Fact]
    public void DiagonalsNeverJoinAndMovingBackDeselectsTheLastTile()
    {
        using (var game = new Game())
        {
            game.Do("scene WordGame");
            Assert.DoesNotContain("NI", Selections(game.Do("drag 0,0 1,1")));
            Assert.Equal(new[] { "N", "NT", "N", "" }, Selections(game.Do("drag 0,0 1,0 0,0")));
        }
    }

    /// <summary>
    /// Once CAT is taken and the tiles fall, no D, O, G path remains, so that settle readies no
    /// hint.
    /// </summary>
    [Fact]
    public void EachSettleReportsWhetherAWordCanStillBeFound()
    {
        using (var game = new Game())
        {
            game.Do("scene Main");
            GameModel.Instance.dotLayoutLoad = "CAT,DOG\nXXX\nDXG\nCAT\nOXX";
            Assert.Contains("event: hint ready", game.Do("scene WordGame"));
            var printed = game.Do("drag 0,1 1,1 2,1");
            Assert.Contains("event: no word found", printed);
            Assert.DoesNotContain("event: hint ready", printed);
        }
    }

    /// <summary>
    /// Selection stays off from HintMulti until Hint is tapped; HintCoords holds one position per
    /// letter of LAWSUIT.
    /// </summary>
    [Fact]
    public void HintSpendsOneAndShowsTwoLettersOfTheWordFound()
    {
        using (var game = new Game())
        {
            game.Do("scene WordGame");
            var manager = Game.Find<DotBoardManager>();
            game.Player.Tap("HintMulti");
            Assert.False(manager.CanSelect);
            game.Do("tap Hint");
            Assert.True(manager.CanSelect);
            var screen = game.Show();
            Assert.Contains("word: LA_____", screen);
            Assert.Contains("hints: 19", screen);
            var coords = manager.HintCoords();
            Assert.Equal(7, coords.Length);
            Assert.Equal((Vector2)manager.FindDot(1, 2).transform.position, coords[6]);
        }
    }

    /// <summary>
    /// With no hints left the tap shows nothing more; two paid taps show three letters and six show
    /// six, so the seventh stays hidden.
    /// </summary>
    [Fact]
    public void HintNeedsAHintLeftAndGrowsForTheSameWord()
    {
        using (var game = new Game())
        {
            game.Do("scene WordGame");
            GameModel.Instance.Hints = 0;
            game.Do("tap Hint");
            Assert.Contains("word: L______", game.Show());
            GameModel.Instance.Hints = 10;
            game.Do("tap Hint", "tap Hint");
            Assert.Contains("word: LAW____", game.Show());
            game.Do("tap Hint", "tap Hint", "tap Hint", "tap Hint");
            Assert.Contains("word: LAWSUI_", game.Show());
        }
    }

    [Fact]
    public void UndoPutsBackTheBoardBeforeTheLastWord()
    {
        using (var game = new Game())
        {
            game.Do("scene WordGame");
            var start = game.Show();
            game.Do("tap Undo");
            Assert.Equal(start, game.Show());
            game.Do(Lawsuit, "tap Undo");
            Assert.Equal(start, game.Show());
        }
    }

    /// <summary>
    /// The next level starts after more than 0.2 and at most 0.3 seconds of waiting.
    /// </summary>
    [Fact]
    public void RestartReloadsTheLevelAndNextOpensTheFollowingOne()
    {
        using (var game = new Game())
        {
            game.Do("scene LevelSelect", "tap Animals", "tap Level1");
            var start = game.Show();
            game.Do(Game.Animals1[0], "tap Restart");
            Assert.Equal(start, game.Show());
            game.Player.Tap("Next");
            Assert.DoesNotContain("puzzle started", game.Do("wait 0.2"));
            Assert.Contains("event: puzzle started: 2 MOUSE, BEAR, OWL", game.Do("wait 0.1"));
        }
    }
}
