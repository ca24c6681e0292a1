namespace PrileTro
{
    public enum ResponseType
    {
        /// <summary>
        /// IsNull is zero, the value of any unassigned ResponseType.
        /// </summary>
        IsNull,
        /// <summary>
        /// نتیجه به صورت نمایش پیغام می باشد
        /// </summary>
        ShowMesageBox,
        /// <summary>
        /// نتیجه به صورت ارسال پیغام به اصلی می باشد
        /// </summary>
        Message,
        /// <summary>
        /// دستوری برای اجرا در واسط کاربری
        /// </summary>
        Invoke,
    }
}
