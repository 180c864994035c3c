/*
 * Quest definition record with display fields, a fame range, a conditional, a target quantity and
 * gem and fame rewards. GetQuestType converts the stored type string through QuestManager.
 */
using Wellador;

namespace VeldaVel
{
    public class Quest
    {
        public string id;
        public string questType;
        public string title;
        public string iconType;
        public string icon;

        public int fameReqMin;
        public int fameReqMax;
        public string questConditional;
        public int questQuantity;
        public int rewardGemQuantity;
        public int rewardFameQuantity;

        public QuestType GetQuestType()
        {
            return QuestManager.ConvertQuestTypeString(questType);
        }
    }
}
