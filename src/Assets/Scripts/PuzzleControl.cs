/*
 * Adapts the JigsawPuzzle base to this game through its overridden hooks. It keeps a list of loose
 * pieces in the order they were last picked up and spaces their local z in 0.001 steps in that
 * order; placed pieces leave the list. Picking up a piece turns off the in-game canvas raycaster
 * until the piece is dropped. Dragging clamps the piece to dragArea, and scattering tweens each
 * piece to a random spot around the board. Placement plays a sound and an effect, and solving
 * calls InGameControl.GameComplete.
 */
using System.Collections.Generic;
using Obdevia.Puzzle.Sound;
using UnityEngine;
using DG.Tweening;

namespace Obdevia.Puzzle
{
	public class PuzzleControl : JigsawPuzzle
	{
		[SerializeField]
		private List<GameObject> layeredPieces = new List<GameObject>();

		#region UnityEvent
		private void Start()
		{
			Reset();
		}
		#endregion

		public void Reset()
		{
			layeredPieces.Clear();
		}

		protected override void ActivatePiece(GameObject piece)
		{
			InGameControl.Instance.CanvasRaycast = false;

			float step = 0.001f;
			bool find = false;

			if (layeredPieces == null) layeredPieces = new List<GameObject>();

			// A piece already in the list moves to the end, and the pieces after its old slot step
			// back 0.001 to close the gap; e.g. A, B, C at 0.001, 0.002, 0.003 with A picked end
			// as B 0.001, C 0.002, A 0.003.
			for (int i = 0; i < layeredPieces.Count; ++i)
			{
				if (layeredPieces[i] == piece)
				{
					layeredPieces.Remove(piece);
					for (int j = i; j < layeredPieces.Count; ++j)
						layeredPieces[j].transform.localPosition -= new Vector3(0, 0, step);
					if (layeredPieces.Count > 0)
						piece.transform.localPosition = new Vector3(piece.transform.localPosition.x, piece.transform.localPosition.y, step + layeredPieces[layeredPieces.Count - 1].transform.localPosition.z);
					layeredPieces.Add(piece);
					find = true;
					break;
				}
			}
			// A new piece goes 0.001 above the last listed piece, or above TopMostPiece if it is
			// the only one.
			if (!find)
			{
				layeredPieces.Add(piece);
				if (layeredPieces.Count == 1)
					piece.transform.localPosition = new Vector3(piece.transform.localPosition.x, piece.transform.localPosition.y, step + TopMostPiece.transform.localPosition.z);
				else
					piece.transform.localPosition = new Vector3(piece.transform.localPosition.x, piece.transform.localPosition.y, step + layeredPieces[layeredPieces.Count - 2].transform.localPosition.z);
			}
		}

		protected override void DragPiece(GameObject piece)
		{
			Vector3 newPosition = piece.transform.position;
			// Clamps world x and y to dragArea, which is set per difficulty by InGameControl.
			newPosition.x = Mathf.Clamp(newPosition.x, dragArea.x, dragArea.x + dragArea.width);
			newPosition.y = Mathf.Clamp(newPosition.y, dragArea.y, dragArea.y + dragArea.height);
			piece.transform.position = newPosition;
		}

		protected override void DeactivatePiece(GameObject piece)
		{
			// Re-enables the UI raycasts that ActivatePiece turned off.
			InGameControl.Instance.CanvasRaycast = true;
		}

		protected override void PiecePlaced(GameObject piece)
		{
			SoundControl.PlayPuzzlePutDownSE();
			InGameControl.Instance.PlayPiecePlacedEffect(piece.transform.position, piece.transform.localScale);

			// A placed piece leaves the stacking list.
			if (layeredPieces.Contains(piece))
				layeredPieces.Remove(piece);
		}

		protected override void PuzzleSolved(int moves, float time)
		{
			Debug.Log("Puzzle is solved!");
			SoundControl.PlayCompleteSE();
			layeredPieces.Clear();

			InGameControl.Instance.GameComplete();
		}

		protected override GameObject ScatterPiece(GameObject piece)
		{
			Rect scatterArea = new Rect();

			Vector3 thisPos = transform.position;
			Vector3 thisScale = transform.localScale;
			// One grid cell of the board's scale, e.g. scale 4x5 on a 4x5 grid gives 1x1;
			// maxTopBottom is a quarter of the board's smaller side.
			float pieceWidth = thisScale.x / size.x;
			float pieceHeight = thisScale.y / size.y;

			float maxTopBottom = thisScale.x / 4;
			if (thisScale.y / 4 < maxTopBottom) maxTopBottom = thisScale.y / 4;

			// Picks an area from Random.value; cases 1 and 4 build the same rectangle, so that
			// area gets twice the share. The negative heights make the random offset run downward
			// from yMin.
			int rand = (int)Mathf.Floor(Random.value * 4) + 1;
			switch (rand)
			{
				// Top 
				case 1:
					scatterArea = new Rect(
						thisPos.x - (thisScale.x / 2) - (pieceWidth / 2) + thisScale.x * 0.1f,
						thisPos.y + (thisScale.y / 2) + (pieceHeight / 2) + maxTopBottom * 1.35f,
						thisScale.x * 0.8f,
						-1f * (maxTopBottom - pieceHeight) * 1.7f
					);
					break;

				// Left
				case 2:
					scatterArea = new Rect(
						thisPos.x + (thisScale.x / 2) + (pieceWidth / 2),
						thisPos.y + (thisScale.y / 2) - (thisScale.y * 0.1f),
						(maxTopBottom - pieceWidth) / 2,
						-1f * (thisScale.y * 0.8f)
					);
					break;

				// Right
				case 3:
					scatterArea = new Rect(
						thisPos.x - (thisScale.x / 2) - pieceWidth - (maxTopBottom * 0.66f) + (pieceWidth / 2),
						thisPos.y + (thisScale.y / 2) - (thisScale.y * 0.1f),
						(maxTopBottom - pieceWidth) / 2,
						-1f * (thisScale.y * 0.8f)
					);
					break;

				case 4:
					scatterArea = new Rect(
						thisPos.x - (thisScale.x / 2) - (pieceWidth / 2) + thisScale.x * 0.1f,
						thisPos.y + (thisScale.y / 2) + (pieceHeight / 2) + maxTopBottom * 1.35f,
						thisScale.x * 0.8f,
						-1f * (maxTopBottom - pieceHeight) * 1.7f
					);
					break;
			}
			// The x offset runs along -right from xMin, y along up from yMin, and z sits half the
			// board's depth plus a random 0.005 to 0.025 along forward.
			Vector3 newPosition = transform.position +
				(transform.right * -1f * scatterArea.xMin) +
				(transform.right * -1f * Random.value * scatterArea.width) +
				(transform.up * scatterArea.yMin) +
				(transform.up * Random.value * scatterArea.height) +
				(transform.forward * (transform.localScale.z / 2 + 0.001f)) +
				(transform.forward * (0.004f + 0.001f * Random.value * 20));

			if (transform.parent != null)
			{
				// The Vector2 cast drops z, so only x and y are shifted by the board's world
				// position taken through the parent matrix.
				Vector2 locPointTransPos = transform.parent.localToWorldMatrix.MultiplyPoint3x4(transform.localPosition);
				newPosition -= (Vector3)locPointTransPos;
			}

			// The tween lasts 0.5 to 0.75 s, and the piece is returned at once, before it arrives.
			piece.transform.DOMove(newPosition, Random.Range(0.5f, 0.75f));

			return piece;
		}
	}
}
