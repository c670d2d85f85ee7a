/*
 * Scene-wide quest entry point: Start sets the static inst and creates a fresh QuestLog, so
 * StartQuest must not be called before Start has run.
 */
using UnityEngine;
using VS.Ships;

namespace VS.Quests
{
  public class QuestEngine : MonoBehaviour
  {
    public static QuestEngine inst;

    public QuestLog log;

    public Transform questsTransform;

    void Start()
    {
      inst = this;
      log = new QuestLog();
    }

    void Update()
    {

    }

    public void StartQuest(Quest quest)
    {
      log.StartQuest(quest);
    }
  }
}
