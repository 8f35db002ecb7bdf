/*
 * Asynchronous document picker that takes any number of DocumentType values and returns a Uri.
 */
namespace Garvelin.Components.Common.Services
{
	using System;
	using System.Threading.Tasks;

	public interface IDocumentPickerService
	{
		Task<Uri> PickDocument(params DocumentType[] document);
	}
}
