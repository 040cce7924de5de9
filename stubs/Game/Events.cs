// Stand-in for the game's event rolls (Assembly-CSharp.dll): a reply's dice roll, each
// character's verdict, the result data, title and result container, resolved by
// EventManager.SelectReply in the game's order. Plain rules of its own; no screens are shown.
using System.Linq;
using UnityEngine;

public class Enums
{
    public enum RollTarget { Character, Group }

    public enum RollMode { Higher, Lower }

    public enum HeroClass { None, Warrior, Scout, Mage, Healer }
}

// One character's roll for a reply.
public class CharRollData
{
    public string HeroName;
    public int Roll;
    internal bool succeeded;

    public bool IsSuccess() => succeeded;
}

public class EventReplyData
{
    public bool SsRoll;
    public Enums.RollTarget SsRollTarget;
    public Enums.RollMode SsRollMode;
    public int SsRollNumber;
    // A successful roll reaching this number is critical; -1: the reply has no critical roll.
    public int SsRollNumberCritical = -1;
    public string FlResult, SsResult, SscResult;

    public string GetData(bool success, bool isCritical) => !success ? FlResult : isCritical ? SscResult : SsResult;
}

public static class RollManager
{
    // Higher: the roll must reach the target; Lower: it must not pass it.
    public static bool compareByMode(int roll, int target, Enums.RollMode mode) => Reaches(roll, target, mode);

    public static bool isCritical(EventReplyData replySelected, bool isSuccess, int roll) =>
        isSuccess && replySelected.SsRollNumberCritical != -1 && Reaches(roll, replySelected.SsRollNumberCritical, replySelected.SsRollMode);

    private static bool Reaches(int roll, int target, Enums.RollMode mode) => mode == Enums.RollMode.Lower ? roll <= target : roll >= target;
}

namespace Events
{
    // The result container of a resolved reply.
    public class EventResultManager : MonoBehaviour
    {
        public bool[] CharWinner = new bool[0];
        public bool IsThereSuccess;
        public bool IsThereFail;
        public bool IsGroup;
        private bool groupWinner;

        // A group roll is won by the group's total; a character roll by any character.
        public bool Success => IsGroup ? groupWinner : IsThereSuccess;

        public void ShowResult(EventReplyData reply, CharRollData[] rolls) => OnResult(reply, rolls);

        private void OnResult(EventReplyData reply, CharRollData[] rolls)
        {
            CharWinner = rolls.Select(r => r.IsSuccess()).ToArray();
            IsThereSuccess = CharWinner.Contains(true);
            IsThereFail = CharWinner.Contains(false);
            IsGroup = reply.SsRollTarget == Enums.RollTarget.Group;
            groupWinner = IsGroup && RollManager.compareByMode(rolls.Sum(r => r.Roll), reply.SsRollNumber, reply.SsRollMode);
        }
    }
}

public class EventManager : MonoBehaviour
{
    public string ResultTitle;
    public string ResultData;
    public bool ResultCritical;
    public Events.EventResultManager Result;

    private void Awake() => Result = gameObject.AddComponent<Events.EventResultManager>();

    // Resolves the chosen reply: each character's roll against the reply's number, the result
    // container, whether it is critical, the result data and the title.
    public void SelectReply(EventReplyData replySelected, CharRollData[] rolls)
    {
        foreach (CharRollData r in rolls)
            r.succeeded = RollManager.compareByMode(r.Roll, replySelected.SsRollNumber, replySelected.SsRollMode);
        Result.ShowResult(replySelected, rolls);
        bool success = Result.Success;
        int best = replySelected.SsRollMode == Enums.RollMode.Lower ? rolls.Min(r => r.Roll) : rolls.Max(r => r.Roll);
        ResultCritical = RollManager.isCritical(replySelected, success, best);
        ResultData = replySelected.GetData(success, ResultCritical);
        ShowResultTitle(success);
    }

    public void ShowResultTitle(bool success) => ResultTitle = success ? "Success" : "Failure";
}
