// Stand-in for SmoothMoves' BoneAnimationData, the asset that holds a BoneAnimation's clips. The art is
// absent, so it is always blank.
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimationData : ScriptableObject
	{
	}
}
