using RestSharp;

namespace SyvoVex.Services
{
    /// <summary>
    /// Wrapper to prevent conflict with direct using of RestSharp
    /// </summary>
    public static class RestSharpMethodWrapper
    {
        /// <summary>
        /// Http POST
        /// </summary>
        public static Method Post
        {
            get { return Method.Post; }
        }

        /// <summary>
        /// Http GET
        /// </summary>
        public static Method Get
        {
            get { return Method.Get; }
        }

        /// <summary>
        /// Http PUT
        /// </summary>
        public static Method Put
        {
            get { return Method.Put; }
        }

        /// <summary>
        /// Http DELETE
        /// </summary>
        public static Method Delete
        {
            get { return Method.Delete; }
        }

        /// <summary>
        /// Http PATCH
        /// </summary>
        public static Method Patch
        {
            get { return Method.Patch; }
        }
    }
}
