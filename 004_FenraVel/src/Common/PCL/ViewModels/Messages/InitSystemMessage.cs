/*
 * Carries startup information in one of two shapes, depending on the constructor. The bool
 * constructor leaves SourceAction at its default value. The SourceAction constructor forces
 * IsFirstTimeLaunching to false.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
    public class InitSystemMessage
    {
        public SourceActionTypeEnum SourceAction { get; set; }

        public bool IsFirstTimeLaunching { get; set; }

        public InitSystemMessage(bool isFirstTimeLaunching)
        {
            IsFirstTimeLaunching = isFirstTimeLaunching;
        }

        public InitSystemMessage(SourceActionTypeEnum sourceAction)
        {
            SourceAction = sourceAction;
            IsFirstTimeLaunching = false;
        }
    }
}
