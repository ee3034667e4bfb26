namespace RenroLin.Entity.SqlSugar.WareData
{
    /// <summary>
    /// 固态雨量数据，列同 YF_DATA_AUT
    /// </summary>
    public class YF_RAM_AUT : YF_DATA_AUT
    {
    }
}
