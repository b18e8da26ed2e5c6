/*
 * Each LateUpdate, overwrites the virtual camera's lens shift with the serialized offset, so the
 * projection stays shifted.
 */
using Cinemachine;
using UnityEngine;

public class CameraProjectionShifter : MonoBehaviour
{
    private void LateUpdate()
    {
        _virtualCamera.m_Lens.LensShift = _offset;
    }

    [SerializeField]
    private CinemachineVirtualCamera _virtualCamera;

    [SerializeField]
    private Vector2 _offset = Vector2.zero;
}
