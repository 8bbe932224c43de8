namespace Soldevik
{
    /// <summary>
    /// Body of the reply sent back to the sign-in page.
    /// </summary>
    public class CallbackResponse<T>
    {
        public CallbackResponse(T data)
        {
            Data = data;
        }

        public T Data { get; set; }
    }
}
