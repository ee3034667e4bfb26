namespace RenroLin.Entity.SqlSugar.RtuState
{
    /// <summary>
    /// 土壤各深度墒情
    /// </summary>
    public class Soil_Data
    {
        /// <summary>
        /// A类10厘米
        /// </summary>
        public double Soil_A10 { get; set; }

        /// <summary>
        /// A类20厘米
        /// </summary>
        public double Soil_A20 { get; set; }

        /// <summary>
        /// A类40厘米
        /// </summary>
        public double Soil_A40 { get; set; }

        /// <summary>
        /// S类10厘米
        /// </summary>
        public double Soil_S10 { get; set; }

        /// <summary>
        /// S类20厘米
        /// </summary>
        public double Soil_S20 { get; set; }

        /// <summary>
        /// S类40厘米
        /// </summary>
        public double Soil_S40 { get; set; }

        /// <summary>
        /// W类10厘米
        /// </summary>
        public double Soil_W10 { get; set; }

        /// <summary>
        /// W类20厘米
        /// </summary>
        public double Soil_W20 { get; set; }

        /// <summary>
        /// W类40厘米
        /// </summary>
        public double Soil_W40 { get; set; }
    }
}
