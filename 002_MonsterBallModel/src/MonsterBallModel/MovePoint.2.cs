namespace MonsterBallModel
{
    using System;

    [Serializable]
    public class MovePoint
    {
        private int tileId;

        public MovePoint()
        {
            this.TileId = -1;
        }

        public MovePoint(int tileId)
        {
            this.TileId = tileId;
        }

        public int TileId
        {
            get
            {
                return this.tileId;
            }
            set
            {
                this.tileId = value;
            }
        }
    }
}
