namespace BraveDor.Model
{
    /// <summary>
    /// Device kinds as stored in Device_Tbl.DType; the codes are those Device_Tbl.TypeName names.
    /// FR602 (10) is the code ConnectToZenlazaFR602Frm lists.
    /// </summary>
    public enum DType
    {
        None = 0,
        ZK = 1,
        BioStar = 2,
        FK = 3,
        Pishgaman = 4,
        JahanGostar = 5,
        Anvis = 6,
        Timax = 7,
        VingerPrint = 8,
        Face = 9,
        FR602 = 10,
    }
}
