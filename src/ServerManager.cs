/*
 * Queues HTTP POST requests and sends them one at a time, passing each parsed XML reply to that
 * request's callback. Post builds a ServerResult with a form and appends it to a list. A coroutine
 * started in Start checks the list every frame, waits on the head entry, then removes it.
 * ServerResult.Load reads a result root holding a msg code, where any value other than 1 sets the
 * error flag, and act nodes with a numeric v attribute.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;

public class ServerManager : Singleton<ServerManager> 
{
	public delegate void HttpRequestDelegate(int id, ServerResult result);

	/// <summary>
	/// Because this is a struct, WaitForRequest works on a copy of the queued entry, and the
	/// callback receives that copy with _www and the parsed data filled in.
	/// </summary>
	public struct ServerResult
	{
		private XmlDocument _xmlDocument;

		public int _id;
		public WWW _www;
		public string _url;
		public WWWForm _form;
		public bool _error;
		public int _message;

		public struct ActInfo
		{
			public int _act;
			public XmlNode _xml;
		}
		public List<ActInfo> _infoList;


		public HttpRequestDelegate _callback;

		/// <summary>
		/// Called at the start of every Load so the flags and act list reflect only the latest
		/// reply.
		/// </summary>
		private void Reset()
		{
			_error = false;
			_message = 0;
			if(_infoList == null)
			{
				_infoList = new List<ActInfo>();
			}else{
				_infoList.Clear();
			}
		}

		public void Load(string text)
		{
			Reset();
			if(_xmlDocument == null)
			{
				_xmlDocument = new XmlDocument();
				_xmlDocument.XmlResolver = null;
			}

			try
			{
				_xmlDocument.LoadXml(text);

				// Only a root element named result is read; if it is absent, no error is set and
				// the act list stays empty.
				XmlNode result = _xmlDocument.SelectSingleNode("result");
				if(result != null)
				{
					//msg
					XmlNode msgNode = result.SelectSingleNode("msg");
					if(msgNode != null)
					{
						_message = System.Convert.ToInt32(msgNode.InnerText);
						if(_message.Equals(1) == false)
						{
							_error = true;
						}
					}else{
						_error = true;
						if(GameManager.DEBUG == true)
						{
							Debug.Log("Can not found message node");
						}
					}

					//act list
					XmlNodeList items = result.SelectNodes("act");
					if(items != null)
					{
						XmlNode attr = null;
						for(int i = 0; i < items.Count; ++i)
						{
							if(items[i] != null)
							{
								// Act nodes without a v attribute are skipped. A non-numeric v
								// throws into the catch, which marks the whole reply as an error
								// but keeps acts already added.
								attr = items[i].Attributes.GetNamedItem("v");
								if(attr != null)
								{
									ActInfo info = new ActInfo();
									info._act = Convert.ToInt32(attr.Value);
									info._xml = items[i];

									_infoList.Add(info);
								}
							}
						}
					}else{
						_error = true;
						if(GameManager.DEBUG == true)
						{
							Debug.Log("Can not found act nodes");
						}
					}
				}
			}catch{
				_error = true;
				if(GameManager.DEBUG == true)
				{
					Debug.Log("Http request result was not xml types");
				}
			}
		}
	}

	public static string DefaultURL = "http://server.example/total/act.php";

	private GameObject _blockUI;

	private List<ServerResult> _resultList = new List<ServerResult>();


	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		StartCoroutine(NextRequest());
	}

	public void InitUI()
	{
		_blockUI = GameObject.Find("BlockPanel");
		if(_blockUI != null)
		{
			_blockUI.SetActive(false);
		}
	}

	public void Post(int id, string url, Dictionary<string, string> data, HttpRequestDelegate callback)
	{
		ServerResult result = new ServerResult();
		result._id = id;
		result._url = url;

		result._form = new WWWForm();
		result._infoList = new List<ServerResult.ActInfo>();

		var iter = data.GetEnumerator();
		while(iter.MoveNext())
		{
			result._form.AddField(iter.Current.Key, iter.Current.Value);
		}
		result._callback = callback;

		// Nothing is sent here; NextRequest picks the entry up on a later frame.
		_resultList.Add(result);
		
		if(GameManager.DEBUG == true)
		{
			Debug.Log("Server connect : " + url + "/" + Encoding.UTF8.GetString(result._form.data));
		}
	}

	private IEnumerator NextRequest() 
	{
		while(true)
		{
			if(_resultList.Count > 0)
			{
				// Waiting on the nested coroutine keeps requests strictly sequential, and the
				// entry is removed only after its callback has returned.
				yield return StartCoroutine(WaitForRequest (_resultList[0]));
				_resultList.RemoveAt(0);
			}

			yield return null;
		}
	}

	IEnumerator WaitForRequest(ServerResult result) 
	{
		result._www = new WWW(result._url, result._form);
		yield return result._www;

		result.Load(result._www.text);

		bool hasCompleteListener = result._callback != null;

		if(GameManager.DEBUG == true)
		{
			Debug.Log("Server result : " + result._www.text);
		}

		if(hasCompleteListener)
		{
			result._callback(result._id, result);
		}else{
			if(GameManager.DEBUG == true)
			{
				Debug.Log("Can not found complete listener");
			}
		}

		result._www.Dispose();
	}
}
