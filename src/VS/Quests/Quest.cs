/*
 * Quest asset whose Start creates a GameObject named after title under the quest engine's
 * transform and adds the script component named by questScriptFileName.
 */
using System;
using UnityEngine;
using VS.Assets;

namespace VS.Quests
{
  [Serializable]
  [@VSAsset]
  public class Quest : DictionarizedSerializedScriptableObject
  {
    public string title;
    public string questScriptFileName;

    public void Start()
    {
      GameObject go = new GameObject(title);
      go.transform.SetParent(QuestEngine.inst.questsTransform);
      go.AddComponent(GetScriptType());
    }

    public Type GetScriptType()
    {
      // A file name of Intro resolves to VS.Quests.Data.Intro; a name that matches no type yields
      // null.
      return Type.GetType("VS.Quests.Data." + questScriptFileName);
    }
  }
}
