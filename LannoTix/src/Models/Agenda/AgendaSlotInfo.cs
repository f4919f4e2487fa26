/*
 * Identifies one agenda grid cell by row and column. Hour and Minute are not set by the
 * constructor and stay 0 until assigned.
 */
namespace LannoTix.Models.Agenda
{
    public class AgendaSlotInfo
    {
        public AgendaSlotInfo(int row, int column)
        {
            Column = column;
            Row = row;
        }

        public int Column { get; set; }

        public int Row { get; set; }

        public int Hour { get; set; }

        public int Minute { get; set; }
    }
}
