// Stand-in for SmoothMoves' Sprite, a single textured quad: keeps its colour; draws nothing.
using UnityEngine;

namespace SmoothMoves
{
	public class Sprite : MonoBehaviour
	{
		private Color _color = Color.white;

		public void SetColor(Color color)
		{
			_color = color;
		}
	}
}
