/*
 * A 3D assistant whose messages carry the nearest Character's GameObject, found on this object or
 * its parents, or the assistant's own object when there is none.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Melvezo;
using Sirenix.OdinInspector;
using ZenviRen.DuelScene;

namespace ZenviRen.UI
{
    [AddComponentMenu("MV/UI/CharacterUIAssistant")]
    public class CharacterUIAssistant : UI3DAssistant
    {
        protected override GameObject GetGameObject()
        {
            Character character = gameObject.GetComponentInParent<Character>();

            if (character != null)
                return character.gameObject;

            return base.GetGameObject();
        }
    }
}
