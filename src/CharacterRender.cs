/*
 * Swaps each child renderer's material between per-character normal and monster variants loaded
 * from Resources. The swap happens whenever the linked character's IsMonster value changes, and
 * all those renderers can also be shown or hidden together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Character/Character Render")]
public class CharacterRender : BaseScript
{
	public WhichCharacter WhoIsThis;
	private bool _shadow;

	private List<Renderer> _childRenderer;
    private string strNormal = "normal";
	private string strShadow = "monster";

    private void Start()
    {
		// Particle renderers are excluded from both swapping and visibility toggling.
		_childRenderer = new List<Renderer>(GetComponentsInChildren<Renderer>().Where(r => !(r is ParticleRenderer)));
    }

	public void Update()
	{
		bool shadow = false;
		var character = CharacterLogic.GetCharacter(WhoIsThis);
		if (character != null)
		{
			shadow = character.IsMonster;
		}

		// Materials are reloaded only on a change of state, and _shadow starts false.
		if (_shadow != shadow)
		{
			_shadow = shadow;
			setMaterial();
		}
	}

	public void SetVisible(bool flag)
	{
		for (int i = 0; i < _childRenderer.Count; i++)
		{
			_childRenderer[i].enabled = flag;
		}
	}

	/// <summary>
	/// Loads a resource named by character and state plus the part of the current material name
	/// from its last '-' up to its last space. For example, "x-body (Instance)" on a normal Sand
	/// character loads "sandnormal-body".
	/// </summary>
	public void setMaterial()
	{
		string set = string.Empty;

		set += WhoIsThis == WhichCharacter.Sand ? "sand" : "snow";
		set += _shadow ? strShadow : strNormal;

		for (int i = 0; i < _childRenderer.Count; i++)
		{
			string materialName = _childRenderer[i].material.name;
			int start = materialName.LastIndexOf("-", StringComparison.Ordinal);
			int end = materialName.LastIndexOf(" ", StringComparison.Ordinal);
			string str = materialName.Substring(start, end - start);

			var material = (Material)Resources.Load(set + str);
			_childRenderer[i].material = material;
		}
	}
}
