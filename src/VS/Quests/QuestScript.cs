/*
 * Empty asset-tagged MonoBehaviour type that adds no members of its own.
 */
using UnityEngine;
using System;
using VS.Assets;
using VS.Ships;

namespace VS.Quests
{
  [Serializable]
  [@VSAsset]
  public class QuestScript : DictionarizedSerializedMonoBehaviour
  {
  }
}
