using System.Collections.Generic;

namespace TellaRa.Data
{
    /// <summary>
    /// Envelope das respostas do servidor.
    /// </summary>
    public class BaseResponse<T>
    {
        public bool Success { get; set; }

        public T Data { get; set; }

        public List<string> Errors { get; set; }
    }
}
