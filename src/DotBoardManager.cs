/*
 * Runs the letter-dot board: it builds dots from the DotBoardModel grid, checks selected chains as
 * words, removes dots, lets the rest fall and shows hints. The model grid is the shared state,
 * with '0' marking an empty cell, and each dot move or removal writes to it immediately. Removed
 * dots go into a pool that CleanRemoved strips from the active list every frame and that
 * MakeNewDot reuses. Start measures a dot and then calls Restart. Update then runs gravity until
 * nothing falls, and reports the outcome through the Action callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BitStrap;
using MovementEffects;
using UnityEngine;

public class DotBoardManager : MonoBehaviour
{
    /// <summary>
    /// Distance between the centres of neighbouring cells, in board-local units.
    /// </summary>
    const float DOT_PLACEMENT_DISTANCE = 2.6f;

    public Action<DotBehavior, int> onDotRemoved;
    public Action onRemoveRoutineStart;
    public Action onRemoveRoutineDone;
    public Action onNoWordFound;
    public Action onHintReady;
    public Action onPreNextPuzzle;
    public Action<string, string> onPuzzleStarted;

    public GameObject connectLinePrefab;
    public GameObject downIndicatorPrefab;
    public GameObject boardContainer;
    public GameObject dotWrapperPrefab;
    public GameObject dotTypePrefab;

    public Sprite[] letterSprites;
    public GoalWord[] wordContainers;

    DotBoardModel model;
    List<DotBehavior> dots;
    /// <summary>
    /// Serves both as the set of dots to drop from dots and as the pool that MakeNewDot reuses.
    /// </summary>
    List<DotBehavior> removedDots = new List<DotBehavior>();

    /// <summary>
    /// Lines drawn for the current selection; hidden lines wait in removedConnectLines for reuse.
    /// </summary>
    Stack<GameObject> connectLines = new Stack<GameObject>();
    Stack<GameObject> removedConnectLines = new Stack<GameObject>();
    List<DotBehavior> modifiedAtRemove = new List<DotBehavior>();

    List<GameObject> downIndicators = new List<GameObject>();
    Vector3 dotExtents = Vector3.zero;

    int boardWidth;
    public int BoardWidth { get { return boardWidth; } }

    int boardHeight;
    bool removeRuns;
    public bool CanSelect { get { return !removeRuns && !gameOver && !hintRuns; } }

    public bool RemoveRuns { get { return removeRuns; } }

    bool gameOver;

    public bool GameOver
    {
        set
        {
            gameOver = value;
        }
    }

    List<string> foundWords = new List<string>();
    bool waitForGravity;

    string lastHintWord = string.Empty;
    /// <summary>
    /// Number of letters the current hint reveals; it grows when the same word is hinted again.
    /// </summary>
    int hintLength = 2;
    bool hintRuns;
    float puzzleStartTime;

    void Start()
    {
        // A throwaway dot is created only to read its bounds, which offset every dot position, so
        // this must run before Restart.
        var go = Create.Prefab(dotTypePrefab, boardContainer.transform);
        var db = go.GetComponentInChildren<DotBehavior>();
        dotExtents = db.GetBounds().extents;
        go.SetActive(false);

        model = FindObjectOfType<DotBoardModel>();
        Restart();
    }

    void Update()
    {
        // Pooled dots are taken out of dots every frame, so gravity and lookups see only live
        // dots.
        CleanRemoved();

        if (!removeRuns)
        {
            Gravity();
            // After a rebuild or removal, the check waits until every dot has landed. If the model
            // can find no unfound word while words remain, onNoWordFound fires; otherwise
            // onHintReady fires.
            if (waitForGravity && StoppedMoving())
            {
                waitForGravity = false;
                if (!model.CanFindOne(foundWords) && foundWords.Count < model.GetWords().Length) Callback.Trigger(onNoWordFound);
                else Callback.Trigger(onHintReady);
            }
        }
    }

    public void NextPuzzle()
    {
        Callback.Trigger(onPreNextPuzzle);
        Timing.RunCoroutine(NextPuzzleRoutine());
    }

    public int GetLevelIndex()
    {
        return GameModel.Instance.puzzleIndex;
    }

    public string[] GetWordsFound()
    {
        return foundWords.ToArray();
    }

    public string[] GetWords()
    {
        return model.GetWords();
    }

    public void Restart()
    {
        foundWords.Clear();
        puzzleStartTime = Time.time;
        //remove existing dots
        if (dots != null)
        {
            // Immediate removal disables each dot and clears its model cell, and all of them
            // become pooled for the rebuild below.
            for (int d = 0; d < dots.Count; d++)
            {
                RemoveDot(dots[d], 0, true);
            }
        }
        CleanRemoved();

        dots = new List<DotBehavior>();

        //load layout from level data
        if (GameModel.Instance.puzzleList == null || GameModel.Instance.puzzleList.Length == 0)
        {
            model.LoadLayout(GameModel.Instance.dotLayoutLoad);
            Callback.Trigger(onPuzzleStarted, "n/a", string.Empty);
        }
        else
        {
            model.LoadLayout(GameModel.Instance.puzzleList[GameModel.Instance.puzzleIndex].text);

            string wordStack = string.Empty;
            // Joins the words with commas; for example, CAT and DOG become "CAT, DOG".
            foreach (var w in model.GetWords())
            {
                wordStack += (wordStack.Length > 0 ? ", " : string.Empty) + w;
            }

            Callback.Trigger(onPuzzleStarted, GameModel.Instance.puzzleList[GameModel.Instance.puzzleIndex].name, wordStack);
        }
        model.GetDimensions(out boardWidth, out boardHeight);

        for (int x = 0; x < boardWidth; x++)
        {
            for (int y = 0; y < boardHeight; y++)
            {
                char type = model.GetLetterAt(x, y);
                // Empty cells get no dot; every other dot is placed directly at its final
                // position.
                if (type == '0')
                    continue;

                float targX, targY;
                GetDotTargetPosition(x, y, out targX, out targY);
                var d = MakeNewDot(x, y, type, new Vector3(targX, targY));
                dots.Add(d);

                if (y < boardWidth)
                    d.FadeIn();
            }
        }
        waitForGravity = true;
        FillWordContainers();
        InitDownIndicators();

        //fit to screen better
        switch (boardWidth)
        {
            case 2:
                boardContainer.transform.localScale = new Vector3(2f, 2f, 1f);
                break;

            case 3:
                boardContainer.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
                break;

            case 5:
                boardContainer.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                break;

            case 6:
                boardContainer.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                break;

            case 7:
                boardContainer.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
                break;
        }
    }

    public void ShowHint()
    {
        if (GameModel.Instance.Hints > 0)
        {
            var coord = model.GetFoundWordCoordinates();
            // A hint is spent only when the model returns coordinates; a null result costs
            // nothing.
            if (coord == null)
                return;
            GameModel.Instance.Hints--;
            Timing.RunCoroutine(HintRoutine(coord));
        }
    }

    /// <summary>
    /// Returns the positions of the hint word's dots; an entry stays at zero when no active dot
    /// sits on that cell.
    /// </summary>
    public Vector2[] HintCoords()
    {
        var coord = model.GetFoundWordCoordinates();
        if (coord == null)
            return null;
        var ret = new Vector2[coord.Length];
        for(int i=0; i<coord.Length; i++)
        {
            var db1 = FindDot(coord[i].Key, coord[i].Value);
            if(db1 != null)
            {
                ret[i] = new Vector2(db1.gameObject.transform.position.x, db1.gameObject.transform.position.y);
            }
        }
        return ret;
    }

    public void ShowHintMulti()
    {
        var coord = model.GetFoundWordCoordinates();
        if (coord == null)
            return;

        Timing.RunCoroutine(HintRoutineMulti(coord));
    }

    /// <summary>
    /// Steps back one found word by rebuilding every dot from the model state that RemoveRoutine
    /// saved.
    /// </summary>
    public void Undo()
    {
        if(foundWords.Count > 0)
        {
            foundWords.RemoveAt(foundWords.Count - 1);

            //remove existing dots
            if (dots != null)
            {
                for (int d = 0; d < dots.Count; d++)
                {
                    RemoveDot(dots[d], 0, true);
                }
            }
            CleanRemoved();

            // Popping must follow the removal above, because RemoveDot writes '0' into the cells
            // that this restores.
            model.PopState();
            dots = new List<DotBehavior>();
            model.GetDimensions(out boardWidth, out boardHeight);

            for (int x = 0; x < boardWidth; x++)
            {
                for (int y = 0; y < boardHeight; y++)
                {
                    char type = model.GetLetterAt(x, y);
                    if (type == '0')
                        continue;

                    float targX, targY;
                    GetDotTargetPosition(x, y, out targX, out targY);
                    var d = MakeNewDot(x, y, type, new Vector3(targX, targY));
                    dots.Add(d);

                    if (y < boardWidth)
                        d.FadeIn();
                }
            }

            Callback.Trigger(onRemoveRoutineDone);
            waitForGravity = true;
            FillWordContainers();
        }
    }

    /// <summary>
    /// Only active dots count, so pooled dots that are still in the list are never returned.
    /// </summary>
    public DotBehavior FindDot(GameObject go)
    {
        if (!go)
            return null;
        for (int d = 0; d < dots.Count; d++)
        {
            if (!dots[d])
                continue;
            if (dots[d].gameObject == go && dots[d].gameObject.activeInHierarchy)
                return dots[d];
        }
        return null;
    }

    public DotBehavior FindDot(int x, int y)
    {
        for (int d = 0; d < dots.Count; d++)
        {
            if (!dots[d])
                continue;
            if (dots[d].X == x && dots[d].Y == y && dots[d].gameObject.activeInHierarchy)
                return dots[d];
        }
        return null;
    }

    public bool DotsConnectable(DotBehavior d1, DotBehavior d2)
    {
        if (hintRuns || removeRuns)
            return false;
        // Only orthogonal neighbours connect; for example, (2,3) and (2,4) do, but (2,3) and (3,4)
        // do not.
        return (Mathf.Abs(d1.Y - d2.Y) == 1 && Mathf.Abs(d1.X - d2.X) == 0) || (Mathf.Abs(d1.Y - d2.Y) == 0 && Mathf.Abs(d1.X - d2.X) == 1);
    }

    public void Remove(Stack<DotBehavior> selectChain)
    {
        string word = string.Empty;
        var buffer = selectChain.ToArray();
        // The stack's top is the last dot selected and ToArray puts it first, so reading backwards
        // builds the word in selection order.
        for (int d = buffer.Length - 1; d >= 0; d--)
        {
            word += buffer[d].Type;
        }

        if (selectChain.Count > 2 && model.GoodWord(word))
        {
            foundWords.Add(word);
            Timing.RunCoroutine(RemoveRoutine(selectChain));

            var words = (string[])model.GetWords().Clone();
            // Containers hold the words in reversed order. With four words, the word at index 0
            // maps to container 3.
            int i = Array.IndexOf(words, word);
            if (words.Length - i - 1 < wordContainers.Length)
            {
                if (wordContainers[words.Length - i - 1].isActiveAndEnabled)
                    wordContainers[words.Length - i - 1].Discovered();
            }
            FillWordContainers();
        }
        else
        {
            modifiedAtRemove.Clear();
            // The flag is true when the rejected chain has more than two dots; only then do dots
            // shake and the wrong sound play, while shorter chains are just deselected.
            bool tooFew = selectChain.Count > 2;
            while (selectChain.Count > 0)
            {
                selectChain.Peek().Selected = false;
                var d = selectChain.Pop();
                if (tooFew)
                    d.Wrong();
            }
            if (tooFew)
            {
                AudioAssistant.Shot("wrong");
            }
        }

        // Both outcomes return every drawn line to the pool.
        while (connectLines.Count > 0)
        {
            var go = connectLines.Pop();
            go.SetActive(false);
            removedConnectLines.Push(go);
        }
    }

    public void AddConnectLine(DotBehavior one, DotBehavior two)
    {
        // Reuses a hidden line when one is pooled and creates a new one only when the pool is
        // empty.
        GameObject instance;
        if (removedConnectLines.Count == 0)
        {
            instance = Create.Prefab(connectLinePrefab, boardContainer.transform);
        }
        else
        {
            instance = removedConnectLines.Pop();
            instance.SetActive(true);
        }

        var lr = instance.GetComponent<LineRenderer>();
        lr.SetPosition(0, one.GetBounds().center);
        lr.SetPosition(1, two.GetBounds().center);
        connectLines.Push(instance);
    }

    public void RemoveLastConnectLine()
    {
        if (connectLines.Count > 0)
        {
            var go = connectLines.Pop();
            go.SetActive(false);
            removedConnectLines.Push(go);
        }
    }

    IEnumerator<float> NextPuzzleRoutine()
    {
        // A short pause before the index advances and the next layout is built.
        yield return Timing.WaitForSeconds(.25f);
        GameModel.Instance.puzzleIndex++;
        Restart();
    }

    IEnumerator<float> HintRoutine(KeyValuePair<int, int>[] coord)
    {
        hintRuns = true;
        string found = model.GetFoundWord();
        // A new word restarts at two letters. Repeating the same word adds one letter but stops
        // one short of the whole word; a five-letter word hints 2, 3, 4, 4.
        if (lastHintWord != found)
        {
            hintLength = 2;
            lastHintWord = found;
        }
        else if (hintLength < found.Length - 1)
        {
            hintLength++;
        }

        FillWordContainers(found, hintLength);

        // The revealed dots pulse in order three times, 0.2 s apart, and selection stays blocked
        // meanwhile.
        for (int _ = 0; _ < 3; _++)
        {
            for (int c = 0; c < hintLength; c++)
            {
                var db1 = FindDot(coord[c].Key, coord[c].Value);
                if (db1 != null)
                {
                    db1.Hint();
                    yield return Timing.WaitForSeconds(0.2f);
                }
            }
        }

        hintRuns = false;
    }

    IEnumerator<float> HintRoutineMulti(KeyValuePair<int, int>[] coord)
    {
        // Only the first letter of the word pulses, three times.
        if (coord != null && coord.Length > 0)
        {
            hintRuns = true;
            hintLength = 1;

            for (int _ = 0; _ < 3; _++)
            {
                var db1 = FindDot(coord[0].Key, coord[0].Value);
                if (db1 != null)
                {
                    db1.Hint();
                    yield return Timing.WaitForSeconds(0.2f);
                }
            }

            hintRuns = false;
        }
    }

    IEnumerator<float> RemoveRoutine(Stack<DotBehavior> selectChain)
    {
        Callback.Trigger(onRemoveRoutineStart);
        // The state is saved before any cell is cleared, so Undo can restore the board from before
        // this word.
        model.PushState();
        removeRuns = true;
        int total = selectChain.Count;
        // The popped chain is reversed again so that dots vanish in selection order, 0.1 s apart.
        Stack<DotBehavior> reverse = new Stack<DotBehavior>(selectChain.Count);
        while (selectChain.Count > 0)
        {
            reverse.Push(selectChain.Pop());
        }
        while (reverse.Count > 0)
        {
            var db = reverse.Pop();
            db.Selected = false;
            db.Hide();
            RemoveDot(db, total);
            yield return Timing.WaitForSeconds(0.1f);
        }
        removeRuns = false;
        selectChain.Clear();
        waitForGravity = true;
        Callback.Trigger(onRemoveRoutineDone);
        // The puzzle is won once every word is found, and the win is reported with the seconds
        // since Restart.
        if (foundWords.Count == model.GetWords().Length)
            GameModel.Instance.WonCurrent(Time.time - puzzleStartTime, boardWidth, false);
    }

    /// <summary>
    /// Sets each container from the reversed word list. A found word gets state -1, and an unfound
    /// word gets 1 when its index is at most the number of words found, else 0. The word being
    /// hinted instead gets the number of letters to reveal. Containers beyond the word count are
    /// hidden.
    /// </summary>
    private void FillWordContainers(string hintword = null, int hintlegth = 2)
    {
        string[] words = (string[])model.GetWords().Clone();
        Array.Reverse(words);
        for (int w = 0; w < wordContainers.Length; w++)
        {
            if (w < wordContainers.Length)
            {
                if (w < words.Length)
                {
                    wordContainers[w].gameObject.SetActive(true);
                    var state = 0;
                    if (foundWords.Contains(words[w]))
                    {
                        state = -1; // found
                    }
                    else
                    {
                        if (w <= foundWords.Count)
                        {
                            state = 1; // hintable
                        }
                    }
                    if (hintword == words[w])
                    {
                        state = hintlegth; // double hint
                    }
                    wordContainers[w].ShowWord(words[w], state);
                }
                else
                {
                    wordContainers[w].gameObject.SetActive(false);
                }
            }
        }
    }

    private void Gravity()
    {
        bool changed = false;

        // Row 0 never moves. Each frame, every resting dot with an empty cell below drops one row,
        // so a fall of several cells takes several frames.
        for (int y = 1; y < boardHeight; y++)
        {
            for (int x = 0; x < boardWidth; x++)
            {
                var d = FindDot(x, y);
                if (d == null || d.Falling)
                    continue;
                if (model.GetLetterAt(x, y - 1) == '0')
                {
                    ShiftDotTo(d, 0, -1);
                    changed = true;
                }
            }
        }

        if (changed)
        {
            DownIndicatorCheck();
        }
    }

    private void ShiftDotTo(DotBehavior db, int dx, int dy)
    {
        // A dot leaving the row at height boardWidth starts its fade-in as it drops.
        if (db.Y == boardWidth && dy == -1)
            db.FadeIn();

        // The model is updated at once, so the next gravity check already sees the cell as
        // occupied.
        model.SetLetterAt(db.X, db.Y, '0');
        db.X += dx;
        db.Y += dy;
        model.SetLetterAt(db.X, db.Y, db.Type);

        db.name = string.Format("Dot {0}, {1}", db.X, db.Y);

        // The dot gets a new target, and StoppedMoving waits until no dot reports Falling.
        db.Falling = true;
        float targX, targY;
        GetDotTargetPosition(db.X, db.Y, out targX, out targY);
        db.TargetPos = new Vector3(targX, targY);
    }

    private bool StoppedMoving()
    {
        for (int d = 0; d < dots.Count; d++)
        {
            if (dots[d].Falling)
                return false;
        }
        return true;
    }

    private void RemoveDot(DotBehavior db, int chainLength, bool immediate = false)
    {
        // Inactive dots are skipped, so a dot cannot be pooled or reported twice. Non-immediate
        // removal leaves the dot enabled, and the caller hides it.
        if (db.gameObject.activeInHierarchy)
        {
            model.SetLetterAt(db.X, db.Y, '0');

            if (immediate)
            {
                db.Disable();
            }

            removedDots.Add(db);
            Callback.Trigger(onDotRemoved, db, chainLength);
        }
    }

    void CleanRemoved()
    {
        for (int d = 0; d < removedDots.Count; d++)
        {
            dots.Remove(removedDots[d]);
        }
    }

    private void GetDotTargetPosition(float X, float Y, out float posX, out float posY)
    {
        // Centres the grid. With width 4, the offset is -5.2, so column 2 sits at 0 plus the
        // extent.
        posY = (-(boardWidth * DOT_PLACEMENT_DISTANCE) / 2f) + (Y * DOT_PLACEMENT_DISTANCE) + dotExtents.x;
        posX = (-(boardWidth * DOT_PLACEMENT_DISTANCE) / 2f) + (X * DOT_PLACEMENT_DISTANCE) + dotExtents.y;
    }

    private void GetDotSpawnPosition(int x, out float posX, out float posY)
    {
        // Spawn positions use row boardWidth, which is one row above the top of a square board.
        posY = (-(boardWidth * DOT_PLACEMENT_DISTANCE) / 2f) + (boardWidth * DOT_PLACEMENT_DISTANCE) + dotExtents.x;
        posX = (-(boardWidth * DOT_PLACEMENT_DISTANCE) / 2f) + (x * DOT_PLACEMENT_DISTANCE) + dotExtents.y;
    }

    private DotBehavior MakeNewDot(int targX, int targY, char type, Vector3 pos)
    {
        DotBehavior newdot;

        bool animType = false;

        // A pooled dot is reused when one is available; otherwise a wrapper with a new dot inside
        // is created.
        if (removedDots.Count == 0)
        {
            var go = Create.Prefab(dotWrapperPrefab, boardContainer.transform);
            var typeGO = Create.Prefab(dotTypePrefab, go.transform);
            newdot = typeGO.GetComponentInChildren<DotBehavior>();
            newdot.wrapper = go;
        }
        else
        {
            newdot = removedDots[0];
            removedDots.Remove(newdot);
            newdot.gameObject.SetActive(true);
            animType = type != newdot.Type;
        }

        newdot.X = targX;
        newdot.Y = targY;
        newdot.Type = type;

        foreach (var s in letterSprites)
        {
            // The sprite is matched by the first character of its name; if no sprite matches, the
            // dot keeps its old graphic.
            if (s.name[0] == type)
            {
                newdot.UpdateGraphics(s);
                break;
            }
        }

        newdot.wrapper.transform.localPosition = pos;

        newdot.name = string.Format("Dot {0}, {1}: {2}", targX, targY, newdot.Type);

        return newdot;
    }

    void InitDownIndicators()
    {
        // Old indicators are destroyed and one is made per column at the spawn row.
        while (downIndicators.Count > 0)
        {
            UnityEngine.Object.Destroy(downIndicators[0]);
            downIndicators.RemoveAt(0);
        }

        float posX, posY;
        for (int x = 0; x < boardWidth; x++)
        {
            GetDotSpawnPosition(x, out posX, out posY);
            var inst = Create.Prefab(downIndicatorPrefab, boardContainer.transform);
            inst.transform.localPosition = new Vector3(posX, posY, 0f);
            downIndicators.Add(inst);
        }
    }

    void DownIndicatorCheck()
    {
        for (int x = 0; x < boardWidth; x++)
        {
            // A column's indicator shows while the cell at row boardWidth still holds a letter.
            downIndicators[x].SetActive(model.GetLetterAt(x, boardWidth) != '0');
        }
    }
}
