namespace RenroLin.Entity.SqlSugar.WareData
{
    /// <summary>
    /// 固态水位数据，列同 YF_DATA_WAT
    /// </summary>
    public class YF_RAM_WAT : YF_DATA_WAT
    {
    }
}
