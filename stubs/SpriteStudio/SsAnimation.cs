// Stand-in for SpriteStudio's SsAnimation, the asset of one animation, found by its name. The art is
// absent, so it holds no frames.
using UnityEngine;

public class SsAnimation : ScriptableObject
{
}
