/*
 * Builds a multipart/form-data body in memory as plain text fields, one part per dictionary entry.
 * It then sends the body in a single POST and hands back the response for the caller to read and
 * dispose.
 */
namespace GalviTec
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;

    public static class WebHelpers
    {
        /// <summary>
        /// Posts one multipart/form-data part for each entry, a null value as an empty field, and
        /// returns the server's response.
        /// </summary>
        public static HttpWebResponse MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters)
        {
            // A fresh GUID in N form, 32 hex digits, makes the boundary unlikely to occur inside
            // any field value.
            string boundary = "----------" + Guid.NewGuid().ToString("N");
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, object> parameter in postParameters)
            {
                body.Append("--" + boundary + "\r\n");
                body.Append("Content-Disposition: form-data; name=\"" + parameter.Key + "\"\r\n\r\n");
                // Concatenating a null value with a string gives an empty field, and other objects
                // go through ToString.
                body.Append(parameter.Value + "\r\n");
            }
            // The closing delimiter carries two trailing dashes, and without it the body is not a
            // complete multipart message.
            body.Append("--" + boundary + "--\r\n");
            byte[] data = Encoding.UTF8.GetBytes(body.ToString());

            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(postUrl);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.UserAgent = userAgent;
            // The length is the byte count of the UTF-8 body rather than the character count, so
            // non-ASCII values still match.
            request.ContentLength = data.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(data, 0, data.Length);
            }
            // GetResponse throws WebException for an error status such as 404, so failures reach
            // callers as exceptions.
            return (HttpWebResponse) request.GetResponse();
        }
    }
}
