/*
 * Wraps one BestHTTP WebSocket aimed at an injected endpoint and exposes its traffic as callbacks
 * and a string stream. Instances come from a factory that lets the Zenject container inject fields
 * and then calls Setup. Setup tears down any earlier socket, builds a new one, routes its library
 * events into private handlers, and closes the socket whenever the app pauses.
 * OpenWebsocketConnection opens the socket and polls every frame until it is open or the timeout
 * passes. On success it starts pinging, hands the caller the message stream and marks the
 * websocket status enabled. Cleanup detaches every handler and subscription again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BestHTTP.WebSocket.Frames;
using UnityEngine;
using Zenject;
using UniRx;

using BestHTTP;
using BestHTTP.WebSocket;


public class WebsocketWrapper
{
    /// <summary>
    /// Injected by id, and read by Setup to build the socket Uri, so it must be injected before
    /// Setup runs.
    /// </summary>
    [Inject(Id = "websocket api endpoint")] private String WEBSOOCKET_ENDPOINT;
    
    public class Factory : Zenject.Factory<WebsocketWrapper> {}

    /// <summary>
    /// Instantiate runs injection first, so the endpoint and any other injected fields are set
    /// before Setup reads them.
    /// </summary>
    public class CustomFactory : IFactory<WebsocketWrapper>
    {
    	[Inject] private DiContainer _Container;
    	
    	public WebsocketWrapper Create()
		{
            WebsocketWrapper _wsWrapper = _Container.Instantiate<WebsocketWrapper>();
            _wsWrapper.Setup();
            return _wsWrapper;
        }
    }
    

    // ::::::::::::::::::::::::::::::::::::::::: VARS
    private BestHTTP.WebSocket.WebSocket _ws;

    /// <summary>
    /// These optional hooks are called by the matching private callbacks only when non-null.
    /// Cleanup, and therefore every Setup, resets them to null, so subscribers must attach again
    /// after each Setup.
    /// </summary>
    public System.Action _AdditionalOpenHandler;
    public System.Action _AdditionalCloseHandler;
    public System.Action<System.Exception> _AdditionalErrorHandler;
    public System.Action<byte[]> _AdditionalBinaryHandler;
    public System.Action<string> _AdditionalMessageHandler;

    /// <summary>
    /// Recreated in each Setup. It receives every text message and every reassembled fragmented
    /// message.
    /// </summary>
    Subject<string> _MessageSubject;

    public System.Action<string> _AdditionalErrorDescHandler;

    /// <summary>
    /// Buffers the non-final fragments of the current message. It is null between messages and is
    /// created when the first fragment arrives.
    /// </summary>
    List<WebSocketFrameReader> _incompleteFrames;
    public System.Action<WebSocketFrameReader> _AdditionalIncompleteFrameHandler;

    /// <summary>
    /// Starting as Disposable.Empty lets Dispose be called before any real subscription exists,
    /// with no null checks.
    /// </summary>
    IDisposable _WSOnPauseDisposable = Disposable.Empty;
    IDisposable _openWsDisposable = Disposable.Empty;

    // ::::::::::::::::::::::::::::::::::::::::: METHODS

    public bool IsOpen()
    {
        return _ws.IsOpen;
    }

    public void Close()
    {
        Debug.Log("ws_ixterexWebsocket Close called::");
        if (_ws != null)
        {
            _ws.Close();
            Debug.Log("ws_ixterexWebsocket Close done::");
        }
    }

    // Open and execute on Open code only when we get a reply or if tmeout 
    IEnumerator OpenWebsocketConnectionCR(float timeoutInSeconds, System.Action<IObservable<string>> onOpen, System.Action onTimeout,float tryAfter = 0)
    {
        Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OpenWebsocketConnectionCR opening websocket connection");

        // Optional delay before the connect attempt starts.
        yield return new WaitForSeconds(tryAfter);

        _ws.Open();

        float timeElapsed = 0;

        // Polls once per frame and adds up the frame times. For example, a 5-second timeout at 60
        // fps gives about 300 polls before onTimeout.
        while (!_ws.IsOpen)
        {
            yield return null;

            timeElapsed += Time.deltaTime;

            if (timeElapsed > timeoutInSeconds)
            {
                Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OpenWebsocketConnectionCR opening websocket connection timed out");

                onTimeout();

                yield break;
            }
        }

        Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OpenWebsocketConnectionCR opening websocket connection successful");

        Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OpenWebsocketConnectionCR starting ping thread");

        // Pinging is switched on only after the socket reports open.
        _ws.StartPingThread = true;

        Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OpenWebsocketConnectionCR notifying open receivers");

        onOpen(_MessageSubject);

        WebSocketStatus.SetWebSocketstatusEnabled();
    }




    public void DispatchMessage(String message)
    {
        if (_ws == null)
        {
            throw new System.Exception("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::DispatchMessage called on null websocket");
        }

        if (!_ws.IsOpen)
        {
            throw new System.Exception("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::DispatchMessage called on closed websocket");
        }

        _ws.Send(message);
    }


    public void OpenWebsocketConnection(float timeoutInSeconds, System.Action<IObservable<string>> onOpen, System.Action<System.Exception> onTimeout, float tryAfter = 0)
    {
        // Ends any earlier open attempt, so only one per-frame poller runs at a time.
        _openWsDisposable.Dispose();

        // Captured by the closure below, so each call starts its own timeout count at zero.
        float timeElapsed = 0;

        // DoOnSubscribe calls Open once, when Subscribe runs. The Do step then checks the socket
        // on every frame update.
        _openWsDisposable = Observable.EveryUpdate()
            .DoOnSubscribe(() =>
            {
                _ws.Open();
            })
            .Do(_ =>
            {
            if (!_ws.IsOpen)
                {
                    timeElapsed += Time.deltaTime;

                    // The comparison is strict. With a 2-second timeout the attempt fails on the
                    // first frame after more than 2 seconds of accumulated frame time.
                    if (timeElapsed > timeoutInSeconds)
                    {
                        Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OpenWebsocketConnectionCR opening websocket connection timed out");

                        // The socket's hash code matches the one that Setup logs, so a timeout can
                        // be traced back to the socket it came from.
                        onTimeout(new System.Exception("<color=blue>WEBSOCKET LOG:</color> Connection timed out! for socket_id:"+_ws.GetHashCode()));

                        // Disposing stops the per-frame polling, so onTimeout fires only once.
                        _openWsDisposable.Dispose();
                    }
                }
                else
                {
                    Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OpenWebsocketConnectionCR opening websocket connection successful");

                    Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OpenWebsocketConnectionCR starting ping thread");

                    _ws.StartPingThread = true;

                    Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OpenWebsocketConnectionCR notifying open receivers");

                    // The caller receives the same Subject that OnMessage and OnIncompleteFrame
                    // feed, typed as IObservable so it can only subscribe.
                    onOpen(_MessageSubject);
                    WebSocketStatus.SetWebSocketstatusEnabled();
                    // Stops polling after success, so onOpen is not called again on later frames.
                    _openWsDisposable.Dispose();
                }
            })
            .Subscribe();
    }

    
    
    // :::::::::::::::::::::::::::::::::::::::::: CALLBACKS

    void OnOpen(WebSocket ws)
    {
        // Each callback compares the sender with the current socket. A stale socket is only
        // logged, and its event is still handled.
        if (ws != _ws)
        {
            Debug.LogWarning("<color=blue>WEBSOCKET LOG:</color> Recieved WebsocketWrapper::OnOpen on old websocket");
        }

        Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OnOpen called");

        if (_AdditionalOpenHandler != null)
        {
            _AdditionalOpenHandler();
        }
    }

    void OnClosed(WebSocket ws, UInt16 code, String reason)
    {
        if (ws != _ws)
        {
            Debug.LogWarning("ws_ixterex<color=blue>WEBSOCKET LOG:</color> Recieved WebsocketWrapper::OnClosed on old websocket with code: " + code + ", reason: " + reason);
        }

        Debug.Log("ws_ixterex<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OnClosed called with code: " + code + ", reason: " + reason);

        if (_AdditionalCloseHandler != null)
        {
            _AdditionalCloseHandler();
        }
    }

    void OnError(WebSocket ws, System.Exception error)
    {
        // A substitute exception is used so that error.Message below and the error handler never
        // receive null.
        if (error == null)
        {
            error = new System.Exception("null");
        }

        if (ws != _ws)
        {
            Debug.LogWarning("<color=blue>WEBSOCKET LOG:</color> Received WebsocketWrapper::OnError on old websocket with error.Message: " + error.Message);
        }

        Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::OnError called with error.Message: " + error.Message+" and socketid being: "+ws.GetHashCode());

        if (_AdditionalErrorHandler != null)
        {
            _AdditionalErrorHandler(error);
        }
    }

    void OnBinary(WebSocket ws, Byte[] bytes)
    {
        if (ws != _ws)
        {
            Debug.LogWarning("<color=blue>WEBSOCKET LOG:</color> Received WebsocketWrapper::OnBinary on old websocket with bytes: " + bytes);
        }

        if (_AdditionalBinaryHandler != null)
        {
            _AdditionalBinaryHandler(bytes);
        }
    }

    void OnMessage(WebSocket ws, string message)
    {
        if (ws != _ws)
        {
            Debug.LogWarning("<color=blue>WEBSOCKET LOG:</color> Received WebsocketWrapper::OnMessage on old websocket with message: " + message);
        }

        if (_AdditionalMessageHandler != null)
        {
            _AdditionalMessageHandler(message);
        }

        // The hook runs first, and then the message is pushed to the stream returned by
        // OpenWebsocketConnection.
        _MessageSubject.OnNext(message);
    }

    void OnErrorDesc(WebSocket ws, String reason)
    {
        if (ws != _ws)
        {
            Debug.LogWarning("<color=blue>WEBSOCKET LOG:</color> Received WebsocketWrapper::OnErrorDesc on old websocket with reason: " + reason);
        }

        if (_AdditionalErrorDescHandler != null)
        {
            _AdditionalErrorDescHandler(reason);
        }
    }

    void OnIncompleteFrame(WebSocket ws, WebSocketFrameReader frame)
    {
        if (ws != _ws)
        {
            Debug.LogWarning("<color=blue>WEBSOCKET LOG:</color> Received WebsocketWrapper::OnIncompleteFrame on old websocket");
        }

        if(_incompleteFrames == null)
        {
            _incompleteFrames = new List<WebSocketFrameReader>();
        }

        // Non-final fragments are buffered. The final frame gets the buffered fragments through
        // Assemble, and its Data is then decoded as UTF-8 and pushed to the stream like a normal
        // message.
        if(!frame.IsFinal)
        {
            _incompleteFrames.Add(frame);
        }
        else
        {
            frame.Assemble(_incompleteFrames);

            // Reset to null so that the next fragmented message starts with a new list.
            _incompleteFrames = null;

            _MessageSubject.OnNext(Encoding.UTF8.GetString(frame.Data));
        }

        // The hook is called for every frame, including the non-final ones still waiting in the
        // buffer.
        if (_AdditionalIncompleteFrameHandler != null)
        {
            _AdditionalIncompleteFrameHandler(frame);
        }
    }

    // :::::::::::::::::::::::::::::::::::::::::: SETUP AND CLEANUP

    void Setup()
    {
        // Running Cleanup first detaches and closes any earlier socket and clears the Additional
        // hooks before the new socket is wired.
        Cleanup();

        Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::Setup called");

        var tempWebsocketConnectionToTargetEndpoint = new WebSocket(new Uri(WEBSOOCKET_ENDPOINT));

        tempWebsocketConnectionToTargetEndpoint.OnOpen += OnOpen;
        tempWebsocketConnectionToTargetEndpoint.OnClosed += OnClosed;
        tempWebsocketConnectionToTargetEndpoint.OnError += OnError;
        tempWebsocketConnectionToTargetEndpoint.OnBinary += OnBinary;
        tempWebsocketConnectionToTargetEndpoint.OnMessage += OnMessage;
        tempWebsocketConnectionToTargetEndpoint.OnErrorDesc += OnErrorDesc;
        tempWebsocketConnectionToTargetEndpoint.OnIncompleteFrame += OnIncompleteFrame;

        this._ws = tempWebsocketConnectionToTargetEndpoint;

        Debug.Log("<color=blue> WEBSOCKET SETUP CALLED FOR" + _ws.GetHashCode().ToString());

        // A new Subject per Setup means subscribers to the earlier stream receive no further
        // messages.
        _MessageSubject = new Subject<string>();
        // Only a paused value acts: it shows the disconnection overlay and closes the socket. An
        // unpause does nothing here.
        _WSOnPauseDisposable = Bootstrap.PauseState.Do(paused =>
        {
            if (paused)
            {
                Debug.Log("WebsocketWrapper: OnPause");
                DisconnectionDisplayActions.DispatchShowDisconnectionAction();
                Close();
            }
        }).Subscribe();

        Debug.Log("<color=blue> WEBSOCKET LOG: </color> WEBSOCKET SETUP DONE");
    }

    public void Cleanup()
    {
        Debug.Log("<color=blue>WEBSOCKET LOG:</color> WebsocketWrapper::Cleanup called");

        if (_ws != null)
        {
            Debug.Log("<color=blue> WEBSOCKET CLEANUP CALLED FOR" + _ws.GetHashCode().ToString());

            // Callbacks are cleared before Close, so the closing socket's OnClosed and OnError do
            // not reach this wrapper.
            _ws.OnOpen = null;
            _ws.OnClosed = null;
            _ws.OnErrorDesc = null;
            _ws.OnError = null;
            _ws.OnMessage = null;
            _ws.OnIncompleteFrame = null;
            _ws.OnBinary = null;

            _ws.Close();
        }

        _AdditionalOpenHandler = null;
        _AdditionalCloseHandler = null;
        _AdditionalErrorHandler = null;
        _AdditionalBinaryHandler = null;
        _AdditionalMessageHandler = null;
        _AdditionalErrorDescHandler = null;
        _AdditionalIncompleteFrameHandler = null;

        _openWsDisposable.Dispose();
        Debug.Log("<color=blue> WEBSOCKET DISPOSED I");

        _ws = null;
        // Also ends the pause subscription, so a later pause cannot close a newer socket through
        // this instance.
        _WSOnPauseDisposable.Dispose();
        Debug.Log("<color=blue> WEBSOCKET DISPOSED II");
    }
}
