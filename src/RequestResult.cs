/// <summary>
/// Holds a request reply whose data field is Base64 text. GetDataDecoded yields an empty string for
/// null or empty data. errorMessage parses the decoded text as JSON holding an error object, and
/// RawData serializes the whole reply back to JSON.
/// </summary>
public class RequestResult
{
	public bool status{get;set;}
	public int error {get;set;}
	public string data {get;set;}

	public string GetDataDecoded
	{
		get{
			if (string.IsNullOrEmpty (data))
				return string.Empty;

			return MzUtilities.Base64Decode (data);
		}
	}

	public RequestErrorMessage errorMessage
	{
		get{
			RequestDataError requestData = MzConverter.JsonToObject<RequestDataError>(GetDataDecoded);
			return requestData.error;
		}
	}

	public string RawData
	{
		get{
			return MzConverter.ToJson (this);
		}
	}
}

public class RequestDataError
{
	public RequestErrorMessage error;
}

public class RequestErrorMessage
{
	public string code;
	public string message;
}
