/*
 * Builds a multipart/form-data body in memory and posts it with HttpWebRequest.
 * MultipartFormDataPost picks a random boundary, GetMultipartFormData writes one part per
 * dictionary entry and then the closing boundary, and Send writes the body to the request stream
 * before it awaits the response. The whole body, files included, is held as one byte array, so
 * ContentLength is known before sending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace ELSA.Services
{
	/// <summary>
	/// Sends form fields and files as one multipart/form-data POST.
	/// </summary>
	public static class FormUpload
	{
		public class FileParameter
		{
			public byte[] File { get; set; }
			public string FileName { get; set; }
			public string ContentType { get; set; }

			public FileParameter(byte[] file, string fileName, string contentType)
			{
				File = file;
				FileName = fileName;
				ContentType = contentType;
			}
		}

		/// <summary>
		/// Starts the POST at once. The task ends with the response and faults on a network or HTTP
		/// error. Values that are no FileParameter are sent as text fields.
		/// </summary>
		public static Task<WebResponse> MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters)
		{
			// GUID hex digits make it unlikely that the boundary also occurs inside a file's
			// bytes.
			string boundary = "----------" + Guid.NewGuid().ToString("N");
			byte[] formData = GetMultipartFormData(postParameters, boundary);

			var request = (HttpWebRequest)WebRequest.Create(postUrl);
			request.Method = "POST";
			request.ContentType = "multipart/form-data; boundary=" + boundary;
			request.UserAgent = userAgent;
			request.ContentLength = formData.Length;

			return Send(request, formData);
		}

		static async Task<WebResponse> Send(HttpWebRequest request, byte[] formData)
		{
			// The request stream is disposed before the response is requested, so the full body is
			// written first.
			using (Stream stream = await request.GetRequestStreamAsync())
			{
				await stream.WriteAsync(formData, 0, formData.Length);
			}
			return await request.GetResponseAsync();
		}

		static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
		{
			var stream = new MemoryStream();
			var encoding = Encoding.UTF8;

			foreach (var param in postParameters)
			{
				var file = param.Value as FileParameter;
				string header;
				if (file != null)
				{
					header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n",
						boundary, param.Key, file.FileName, file.ContentType);
				}
				else
				{
					// Text values go through string.Format, so a null value gives an empty field
					// and any other value its ToString.
					header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}", boundary, param.Key, param.Value);
				}
				var headerBytes = encoding.GetBytes(header);
				stream.Write(headerBytes, 0, headerBytes.Length);
				if (file != null)
				{
					stream.Write(file.File, 0, file.File.Length);
				}
				// Every part ends with CRLF before the next boundary. That is two bytes, since
				// UTF-8 encodes CR and LF as one byte each.
				stream.Write(encoding.GetBytes("\r\n"), 0, 2);
			}

			// The closing boundary carries two trailing dashes, which mark the end of the body.
			var footer = encoding.GetBytes("--" + boundary + "--\r\n");
			stream.Write(footer, 0, footer.Length);

			return stream.ToArray();
		}
	}
}
