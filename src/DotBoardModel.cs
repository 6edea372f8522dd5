/*
 * Builds a letter grid and its target word list from a text layout, then searches the grid for
 * words spelled along chains of horizontally or vertically adjacent cells. LoadLayout must run
 * first, since the other members read the board and word list it creates. CanFindOne works on a
 * clone held in the shared searchGrid field, which ScanWord marks while it backtracks, and leaves
 * the first hit for GetFoundWord and GetFoundWordCoordinates. PushState and PopState keep a stack
 * of board copies for undoing changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class DotBoardModel : MonoBehaviour {

	public Action<int> onPointsChanged;
	private int[] generators;
	private char[,] board;
	private string[] words;
	private int points;
	private char[,] searchGrid;
	private KeyValuePair<int,int>[] foundWordCoordinates = null;
	private string foundWord;
	private System.Collections.Generic.Stack<char[,]> savedStates = new System.Collections.Generic.Stack<char[,]>();

	public int Points{
		get {
			return points;
		}
		set {
			// Listeners are called only when the score really changes, so assigning the same value
			// twice notifies once.
			if (points != value) {
				points = value;
				BitStrap.Callback.Trigger (onPointsChanged, points);
			}
		}
	}

	public void LoadLayout(string layout){		
		savedStates.Clear ();
		// Line one holds the comma-separated words and each later line is a row, read bottom-up:
		// "CAT\nAB\nCD" gives a 2×2 board with C D at y = 0 and A B at y = 1.
		layout = layout.Replace("\r", string.Empty).Trim();
		string[] lines = layout.Split('\n');
		int boardWidth = lines [1].Length;
		int boardHeight = lines.Length - 1;
		generators = new int[boardWidth];
		board = new char[boardWidth, boardHeight];
		int x = 0;
		words = lines [0].Split (',');
		string lettersAvailable = "ABCDEFGHIJKLMNOPQRSTUVWXYZÁÉŐÚŰÍÜÖÓÑ";
		for (int i = 0; i < boardHeight; i++) {
			x = 0;
			foreach (string c in Split(lines[boardHeight - i], 1)) {
				// '0' draws a random letter from lettersAvailable, a space becomes the '0' empty
				// marker, a listed letter is kept as is, and anything else is only logged.
				if (c == "0") {
					board[x, i] = lettersAvailable[Mathf.FloorToInt(UnityEngine.Random.Range(0, lettersAvailable.Length))];
				} else if (c == " ") {					
					board[x, i] = '0';
				} else if (lettersAvailable.Contains(c)) {
					board[x, i] = c[0];
				} else {
					Debug.LogWarning("Value in layout bad at row " + i + " chunk " + x);
				}
				x++;
			}
		}
	}

	public bool GoodWord(string s){
		return words.Contains (s);
	}

	public string[] GetWords(){
		return words;
	}

	public override string ToString ()
	{
		string s = string.Empty;
		int w = board.GetLength (0);
		int h = board.GetLength (1);
		for (int y = h - 1; y >= 0; y--) {
			for (int x = 0; x < w; x++) {
				s += board [x, y];
			}
			s += "\n";
		}
		return s;
	}

	public void GetDimensions(out int w , out int h){
		w = board.GetLength (0);
		h = board.GetLength (1);
	}

	public char GetLetterAt(int x, int y){
		return board [x, y];
	}

	public void SetLetterAt(int x, int y, char letter){
		board [x, y] = letter;
	}

	public bool IsGeneratorAt(int x){
		return generators [x] == 1;
	}

	public void PushState(){
		savedStates.Push ((char[,]) board.Clone());
	}

	public void PopState(){
		// Pop on an empty stack throws InvalidOperationException, so each PopState needs an
		// earlier PushState.
		board = savedStates.Pop ();
	}

	public bool CanFindOne(List<string> foundWords){
		int n = 0;
		for (int i = words.Length - 1; i >= 0; i--) {
			if (foundWords.Contains(words[i])){
				continue;
			}
			for (int x = 0; x < board.GetLength(0); x++) {
				for (int y = 0; y < board.GetLength(1); y++) {
					// A fresh clone per start cell drops the '0' marks left by the previous
					// attempt.
					searchGrid = (char[,])board.Clone ();
					KeyValuePair<int,int>[] coords = new KeyValuePair<int, int>[words[i].Length];
					if (searchGrid [x, y] == words [i] [0]) {
						searchGrid[x,y] = '0';
						coords[0] = new KeyValuePair<int, int>(x, y);
						if (ScanWord (words [i], 1, x, y, coords)) {
							// Words are tried from the end of the list and start cells by x then
							// y; only the first success is kept, while n just counts them.
							if (n == 0) {
								foundWordCoordinates = coords;
								foundWord = words [i];
							}
							n++;
						}
					}
				}
			}
		}
		if (n == 0) {
			// foundWord keeps its previous value here.
			foundWordCoordinates =  null;
			return false;
		}
		return true;
	}

	public KeyValuePair<int,int>[] GetFoundWordCoordinates(){
		return foundWordCoordinates;
	}

	public string GetFoundWord(){
		return foundWord;
	}

	/// <summary>
	/// This follows each horizontal or vertical neighbour that matches; when the rest of the word
	/// can't be found from it, the cell is given back and the next neighbour is tried.
	/// </summary>
	private bool ScanWord(string word, int ind, int sx, int sy, KeyValuePair<int, int>[] coords){
		// Matched cells are set to '0' so no path reuses one, and empty board cells are '0'
		// already so they never match a letter. Neighbours are tried left, right, then below,
		// above.
		if (ind == word.Length) {
			return true;
		}

		for (int x = sx - 1; x < (sx +2); x++) {
			if (x == sx || x < 0 || x >= searchGrid.GetLength (0)) {
				continue;
			}
			if (searchGrid [x, sy] == word [ind]) {
				searchGrid [x, sy] = '0';
				coords[ind] = (new KeyValuePair<int, int>(x, sy));
				if (ScanWord (word, ind + 1, x, sy, coords)) {
					return true;
				}
				searchGrid [x, sy] = word [ind];
			}
		}
		for (int y = sy - 1; y < (sy +2); y++) {
			if (y == sy || y < 0 || y >= searchGrid.GetLength (1)) {
				continue;
			}
			if (searchGrid [sx, y] == word [ind]) {
				searchGrid [sx, y] = '0';
				coords[ind] = (new KeyValuePair<int, int>(sx, y));
				if (ScanWord (word, ind + 1, sx, y, coords)) {
					return true;
				}
				searchGrid [sx, y] = word [ind];
			}
		}
		return false;
	}

		
	private static IEnumerable<string> Split(string str, int chunkSize)
	{
		// A tail shorter than chunkSize is dropped.
		return Enumerable.Range(0, str.Length / chunkSize)
			.Select(i => str.Substring(i * chunkSize, chunkSize));
	}
}
