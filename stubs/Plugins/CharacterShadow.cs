// Stand-in for the CharacterShadow projector-shadow script: a plain component that draws nothing.
using UnityEngine;

public class CharacterShadow : MonoBehaviour
{
	public void OnPreCull() { }

	public void OnPostRender() { }
}
