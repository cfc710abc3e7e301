/*
 * Gives read-only access to the template's vanishPoint field.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
	public partial class CharacterBoxTemplate : MonoBehaviour
	{
        public RectTransform VanishPoint => vanishPoint;
	}
}
