/*
 * Lists the message kinds, with status levels first and then Invoke_ actions.
 */
namespace PrileTro
{
    public enum MessageType
    {
        IsNull,
        SuccessMessage,
        WarningMessage,
        ErrornMessage,

        Invoke_TotalCount,
        Invoke_Count,
        Invoke_List_DataRead,
        Invoke_Start,
        Invoke_Stop,
    }
}
