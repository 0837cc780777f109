/*
 * Drives the timers by setting StateEnum, then back-dating StartTime after each switch to Running,
 * so minutes of running time count without waiting. The next pause or stop adds that stretch to
 * what was already kept. The ranges allow a tenth of a minute for the time the test itself takes.
 */
using System;
using FenraVel.Models.Controls;
using FenraVel.Models.Controls.Enums;
using FenraVel.Models.Enums;
using Xunit;

namespace DalbeTro.Tests.Models
{
    /// <summary>
    /// The activity timers: time counted while running is kept across a pause and a stop, which
    /// is what the screens save as the session length.
    /// </summary>
    public class TimerTests
    {
        [Fact]
        public void PausedTimeIsKeptAndRunningResumesFromIt()
        {
            var timer = new ActivityTimer { TypeEnum = TimerTypeEnum.Crying };

            timer.StateEnum = TimerStateEnum.Running;
            timer.StartTime = DateTime.Now.AddMinutes(-10);
            timer.StateEnum = TimerStateEnum.Paused;

            Assert.InRange(timer.PreviousSessionLength.TotalMinutes, 9.9, 10.1);
            Assert.Equal(timer.PreviousSessionLength, timer.CurrentSessionLength);

            timer.StateEnum = TimerStateEnum.Running;
            timer.StartTime = DateTime.Now.AddMinutes(-5);
            timer.StateEnum = TimerStateEnum.Stopped;

            // 10 minutes kept from the pause plus 5 from the second run gives about 15.
            Assert.InRange(timer.CurrentSessionLength.TotalMinutes, 14.9, 15.1);
        }

        [Fact]
        public void PumpingTimeGoesToTheChosenSides()
        {
            var timer = new PumpingTimer { PumpingType = PumpingTypeEnum.Left };

            timer.StateEnum = TimerStateEnum.Running;
            timer.StartTime = DateTime.Now.AddMinutes(-4);
            timer.StateEnum = TimerStateEnum.Paused;
            timer.PumpingType = PumpingTypeEnum.Both;
            timer.StateEnum = TimerStateEnum.Running;
            timer.StartTime = DateTime.Now.AddMinutes(-6);
            timer.StateEnum = TimerStateEnum.Stopped;

            // Left ran during both stretches, 4 plus 6 minutes; right ran only after the switch to
            // Both, so it has 6.
            Assert.InRange(timer.LeftCurrentSessionLength.TotalMinutes, 9.9, 10.1);
            Assert.InRange(timer.RightCurrentSessionLength.TotalMinutes, 5.9, 6.1);
        }
    }
}
