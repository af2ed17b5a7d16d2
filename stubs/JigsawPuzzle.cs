// Stand-in for the jigsaw asset's base class JigsawPuzzle: cuts the board (the object's own position and localScale) into
// size.x x size.y pieces, scatters them, and lets the pointer drag them back; a piece dropped near its place snaps in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JigsawPuzzle : MonoBehaviour
{
	public Texture2D image;
	public Vector2 size;
	public Rect dragArea, easyDragArea, mediumDragArea, hardDragArea;
	public Rect DragArea { set { dragArea = value; } }
	public bool TogglePuzzleMatrix { set { matrix.SetActive(value); } }
	public bool ToggleSampleImage { set { sample.SetActive(value); } }
	public GameObject TopMostPiece => Top(p => true);

	GameObject matrix, sample, held;
	Transform pieces;
	Dictionary<GameObject, Vector3> loose = new Dictionary<GameObject, Vector3>(); // each loose piece and its place
	Vector3 grab;
	int moves;
	float startTime;
	bool playing;

	public void Init()
	{
		matrix = Child("Matrix", transform);
		sample = Child("Sample", transform);
	}

	public void NewGame()
	{
		playing = false;
		loose.Clear();
		if (pieces != null) Destroy(pieces.gameObject);
		pieces = Child("Pieces", transform.parent).transform;
		Vector3 board = transform.localScale, piece = new Vector3(board.x / size.x, board.y / size.y, 1);
		for (int r = 0; r < size.y; r++)
			for (int c = 0; c < size.x; c++)
			{
				Transform p = Child("Piece " + c + "," + r, pieces).transform;
				p.localScale = piece;
				p.localPosition = loose[p.gameObject] = transform.localPosition + new Vector3((c + 0.5f) * piece.x - board.x / 2, board.y / 2 - (r + 0.5f) * piece.y, 0);
			}
	}

	public void PrepareForGameStart()
	{
		foreach (GameObject p in loose.Keys) ScatterPiece(p);
		moves = 0;
		startTime = Time.time;
		playing = true;
	}

	void Update()
	{
		if (!playing) return;
		Vector3 pointer = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			held = Top(p => Math.Abs(p.transform.position.x - pointer.x) < p.transform.localScale.x / 2 && Math.Abs(p.transform.position.y - pointer.y) < p.transform.localScale.y / 2);
			if (held == null) return;
			grab = held.transform.position - pointer;
			ActivatePiece(held);
		}
		if (held == null) return;
		if (Input.GetMouseButton(0))
		{
			Vector3 to = pointer + grab;
			to.z = held.transform.position.z;
			held.transform.position = to;
			DragPiece(held);
			return;
		}
		GameObject piece = held;
		held = null;
		DeactivatePiece(piece);
		moves++;
		Vector3 off = piece.transform.localPosition - loose[piece], s = piece.transform.localScale;
		if (Math.Abs(off.x) > s.x / 3 || Math.Abs(off.y) > s.y / 3) return;
		piece.transform.localPosition = loose[piece];
		loose.Remove(piece);
		PiecePlaced(piece);
		if (loose.Count > 0) return;
		playing = false;
		PuzzleSolved(moves, Time.time - startTime);
	}

	GameObject Top(Func<GameObject, bool> where) => loose.Keys.Where(where).OrderBy(p => p.transform.position.z).LastOrDefault();

	GameObject Child(string name, Transform parent)
	{
		var g = new GameObject(name);
		g.transform.SetParent(parent, false);
		return g;
	}

	protected virtual void ActivatePiece(GameObject piece) { }
	protected virtual void DragPiece(GameObject piece) { }
	protected virtual void DeactivatePiece(GameObject piece) { }
	protected virtual void PiecePlaced(GameObject piece) { }
	protected virtual void PuzzleSolved(int moves, float time) { }
	protected virtual GameObject ScatterPiece(GameObject piece) => piece;
}
