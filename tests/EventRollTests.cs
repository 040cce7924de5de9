/*
 * These xUnit tests start the plug-in from a given settings text, let two characters who rolled 3
 * and 5 answer a reply that needs 10, and then check the result fields EventManager sets. With
 * both settings off, the roll fails. Always Succeed turns it into a plain success in which every
 * character wins. Guaranteed Critical picks the critical branch only for a character roll on a
 * reply with a critical number, and a group roll simply succeeds.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EventRollTests
    {
        // Two characters whose dice fail a reply that needs 10.
        private static EventManager Play(Enums.RollTarget target, int critical)
        {
            // The tests pass 18 for a reply that has a critical branch and -1 for one without.
            var reply = new EventReplyData
            {
                SsRoll = true, SsRollTarget = target, SsRollNumber = 10, SsRollNumberCritical = critical,
                FlResult = "fail", SsResult = "success", SscResult = "critical",
            };
            var events = new GameObject("EventManager").AddComponent<EventManager>();
            events.SelectReply(reply, new[] { new CharRollData { Roll = 3 }, new CharRollData { Roll = 5 } });
            return events;
        }

        [Fact]
        public void AlwaysSucceedTurnsFailedDiceIntoSuccess()
        {
            // The string is the settings file's text, which the config file reads before the
            // plug-in binds.
            Plugin.Start("[Events]\nAlways Succeed Event Rolls = true\n");
            EventManager events = Play(Enums.RollTarget.Character, 18);
            // The dice, 3 and 5 against 10, would fail, so only the setting makes this a success,
            // and ResultCritical stays false.
            Assert.Equal(("success", "Success", false), (events.ResultData, events.ResultTitle, events.ResultCritical));
            Assert.Equal(new[] { true, true }, events.Result.CharWinner);
            Assert.True(events.Result.IsThereSuccess);
            Assert.False(events.Result.IsThereFail);
        }

        [Fact]
        public void GuaranteedCriticalAloneGivesCriticalWhereTheReplyHasOne()
        {
            Plugin.Start("[Events]\nGuaranteed Critical Success = true\n");
            EventManager withCritical = Play(Enums.RollTarget.Character, 18);
            Assert.Equal(("critical", "Success", true), (withCritical.ResultData, withCritical.ResultTitle, withCritical.ResultCritical));
            EventManager without = Play(Enums.RollTarget.Character, -1);
            Assert.Equal(("success", "Success", false), (without.ResultData, without.ResultTitle, without.ResultCritical));
        }

        [Fact]
        public void GroupRollSucceedsButIsNotMadeCritical()
        {
            Plugin.Start("[Events]\nGuaranteed Critical Success = true\n");
            EventManager events = Play(Enums.RollTarget.Group, 18);
            Assert.True(events.Result.Success);
            Assert.Equal(("success", false), (events.ResultData, events.ResultCritical));
        }

        [Fact]
        public void OptionsOffLeaveTheDiceResult()
        {
            Plugin.Start();
            EventManager events = Play(Enums.RollTarget.Character, 18);
            Assert.Equal(("fail", "Failure", false), (events.ResultData, events.ResultTitle, events.ResultCritical));
            Assert.Equal(new[] { false, false }, events.Result.CharWinner);
        }
    }
}
