/*
 * Records started quests together with their states; the static inst points at the most recently
 * constructed log.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace VS.Quests
{
  [Serializable]
  public class QuestLog
  {
    public static QuestLog inst;

    // <quest, state>
    public List<QuestState> quests;

    public QuestLog()
    {
      inst = this;
      quests = new List<QuestState>();
    }

    public void StartQuest(Quest quest)
    {
      quests.Add(new QuestState(quest, QuestState.State.UNFINISHED));
    }

    [Serializable]
    public class QuestState
    {
      public enum State
      {
        UNFINISHED,
        INPROGRESS,
        SUCCESS,
        FINISHED,
        FAILED
      }

      public State stateValue;
      public Quest quest;

      /// <summary>
      /// Any state other than FINISHED or FAILED starts the quest right here. StartQuest passes
      /// UNFINISHED, so it spawns the quest's script object as it adds the entry.
      /// </summary>
      public QuestState(Quest quest, State state)
      {
        this.quest = quest;
        stateValue = state;
        if (state != State.FINISHED && state != State.FAILED)
          quest.Start();
      }
    }
  }
}
