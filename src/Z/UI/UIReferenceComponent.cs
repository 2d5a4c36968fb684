using System.Collections.Generic;
using UnityEngine;

namespace Z.UI
{
    /// <summary>
    /// Hands a page or list item its parts by name. GetUI&lt;T&gt;("Name_Type") returns the T on the
    /// nearest object below this one that is named "Name_Type" or "Name" (so one object named
    /// "Sell" answers "Sell_Button" and "Sell_Image").
    /// </summary>
    public class UIReferenceComponent : MonoBehaviour
    {
        public T GetUI<T>(string uiName) where T : Component
        {
            string typeSuffix = "_" + typeof(T).Name;
            // Breadth first, so a part of this page wins over a same-named part of a nested item.
            var level = new Queue<Transform>();
            level.Enqueue(transform);
            while (level.Count > 0)
            {
                foreach (Transform child in level.Dequeue())
                {
                    if (child.name == uiName || child.name + typeSuffix == uiName)
                    {
                        T ui = child.GetComponent<T>();
                        if (ui != null) return ui;
                    }

                    level.Enqueue(child);
                }
            }

            Debug.LogError($"{name}: no {uiName} below it");
            return null;
        }
    }
}
