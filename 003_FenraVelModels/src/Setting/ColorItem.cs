/*
 * Plain settable holder for a color choice's names, color strings and enum value; ToString returns
 * Name for display.
 */
namespace FenraVel.Models.Setting
{
    public class ColorItem
    {
        public string Name { get; set; }
        public string Color { get; set; }
        public string ColorDark { get; set; }
        public string DisplayName { get; set; }
        public ColorEnum ColorEnum { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
