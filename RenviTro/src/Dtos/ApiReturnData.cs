/*
 * Generic response envelope: HTTP status, error message, reference number and error list travel
 * alongside a typed Data payload and an integer DataType.
 */
using System.Collections.Generic;
using System.Net;

namespace RenviTro.Dtos
{
    public class ApiReturnData<T>
    {
        public HttpStatusCode StatusCode { get; set; }
        public string ErrorMsg { get; set; }
        public int ErrorReferenceNumber { get; set; }
        public List<string> ErrorList { get; set; }
        public T Data { get; set; }
        public int DataType { get; set; }
    }
}
