// Stand-in for SpriteStudio's SsPart, one part of an SsSprite with its material. Blank sprites have no
// parts here.
using UnityEngine;

public class SsPart
{
	private Material _material;
	private bool _isIndividual;

	public Material GetMaterial()
	{
		return _material;
	}

	// Gives the part a material of its own, copied from the shared one, and returns it. The flag is
	// not used here.
	public Material IndividualizeMaterial(bool flag)
	{
		if (!_isIndividual && _material != null)
		{
			_material = (Material)Object.Instantiate(_material);
			_isIndividual = true;
		}
		return _material;
	}

	public void ChangeMaterial(Material material)
	{
		_material = material;
	}
}
