/*
 * Plain data holders with public fields and no logic: a bonus summary that carries an array of
 * DestroyPoint entries.
 */
namespace ProtocolStruct
{
    public class DestroyBonus
    {
        public int elapsedTime;
        public int timeBonusMax;
        public int totalPoint;
        public DestroyPoint[] points;
    }

    public class DestroyPoint
    {
        public int type;
        public int point;
        public int timeBonus;
    }
}
