/*
 * Holds one row of a ranking list: rank, name, point text and title, a percentage, a remark and
 * whether the row belongs to the main player.
 */
namespace OBDATEC
{
    public class BillboardModelCell
    {
        public int BillboardType;
        public int Rank;
        public bool IsMainPlayer;
        public double Persent;
        public string Point;
        public string PointTitle;
        public string Name;
        public string Remark;

        public BillboardModelCell()
        {
        }

        public BillboardModelCell(int type, string pointTitle)
        {
            BillboardType = type;
            PointTitle = pointTitle;
        }

        /// <summary>
        /// IsMainPlayer is set by exact, case-sensitive string equality with the given name.
        /// </summary>
        public void CompareName(string mainRoleName)
        {
            IsMainPlayer = mainRoleName == Name ? true : false;
        }
    }
}
