using System;
using Belvevik.Kotr.Services;
using UnityEngine;

/// <summary>
/// Component that puts its game object on the tutorial blackboard. The owner sets FieldName,
/// AdditionalInfo and Value, then ReadyToRegister; the handler registers with the tutorial manager
/// on its next Update while enabled, and unregisters when disabled, destroyed, or when its key
/// (FieldName or AdditionalInfo) changes, to register again under the new key. A handler that no
/// script sets up (a marker's target on a button) is ready from its serialized setting.
/// </summary>
public class BaseTutorialStateHandler : MonoBehaviour, ITutorialStateHandler
{
    [SerializeField]
    private string _fieldName;
    [SerializeField]
    private Vector2 _positionOffset;
    [SerializeField]
    private bool _readyToRegister;

    private IComparable _additionalInfo;
    private bool _registered;

    public string FieldName
    {
        get { return _fieldName; }
        set
        {
            Unregister();
            _fieldName = value;
        }
    }

    public IComparable AdditionalInfo
    {
        get { return _additionalInfo; }
        set
        {
            Unregister();
            _additionalInfo = value;
        }
    }

    public IComparable Value { get; set; }

    public GameObject AttachedObject
    {
        get { return gameObject; }
    }

    public Vector2 PositionOffset
    {
        get { return _positionOffset; }
    }

    public bool ReadyToRegister
    {
        get { return _readyToRegister; }
        set { _readyToRegister = value; }
    }

    protected virtual void Update()
    {
        if (ReadyToRegister && !_registered && ClientSingleton.Instance != null && ClientSingleton.Instance.TutorialManager != null)
        {
            ClientSingleton.Instance.TutorialManager.RegisterTutorialStateHandler(this, false);
            _registered = true;
        }
    }

    private void OnDisable()
    {
        Unregister();
    }

    private void OnDestroy()
    {
        Unregister();
    }

    private void Unregister()
    {
        if (_registered)
        {
            _registered = false;
            // During quit ClientSingleton.Instance is null and the tutorial goes with it.
            if (ClientSingleton.Instance != null)
            {
                ClientSingleton.Instance.TutorialManager.UnregisterTutorialStateHandler(this);
            }
        }
    }
}
