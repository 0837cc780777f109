/*
 * Passes a newly recorded Pumping to subscribers as the source of a milk bank deposit.
 */
using FenraVel.Models.DailyActivity;

namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class MilkBankDepositFromNewPumpingMessage
    {
        public Pumping Pumping { get; }

        public MilkBankDepositFromNewPumpingMessage(Pumping pumping)
        {
            Pumping = pumping;
        }
    }
}
