namespace PrileTro
{
    /// <summary>
    /// نتیجه کار
    /// </summary>
    public enum ResultBatch
    {
        /// <summary>
        /// هیچ کاری انجام نده
        /// </summary>
        None = 0,
        /// <summary>
        /// درج دسته ای لیست جدید در جدول 
        /// </summary>
        BatchInsert_BelroroAccess,
        /// <summary>
        /// درج دسته ای لیست جدید در جدع لاگ موقت
        /// </summary>
        BatchInsert_BelroroAccessTempLog,
        /// <summary>
        /// درج دسته ای لیست جدید در جدول موقت
        /// </summary>
        BatchInsert_BelroroAccessDBTemp,
        /// <summary>
        /// حذف موارد تکراری لیست بدون نیاز به پارامتر خاص 
        /// </summary>
        DeleteDistinc_BelroroAccess,
        /// <summary>
        /// حذف موارد تکراری لیست با استفاده از دو لیست داده شده
        /// </summary>
        DeleteDistincOtherDb,
        /// <summary>
        /// حذف موارد تکراری لیست بدون نیاز به پارامتر خاص  از جدول موقت 
        /// </summary>
        DeleteDistinc_BelroroAccessDBTemp,
        /// <summary>
        /// خطا در تابع فرخوانی شده نه در عملیات ذخیره سازی
        /// </summary>
        ErrorFunction,

    }
}
