/*
 * Moves a Cinemachine-driven camera rig from keyboard, screen-edge, right-drag, scroll-wheel and
 * left-click input, and skips all of it while the tagged text field has focus. Every pan source
 * builds a direction and passes it to MoveCamera, so moves from several sources in one frame add
 * together. Zoom, recenter and focus only change targetFOV, and ZoomCamera then eases the virtual
 * camera's field of view toward it each frame.
 */
using UnityEngine;
using Cinemachine;

public class CameraSystem : MonoBehaviour
{
    [SerializeField] private bool useEdgeScrolling;
    [SerializeField] private bool useDragPanning;
    [SerializeField] private bool invertZoom;
    private bool dragPanActive;
    private Vector2 lastMousePosition;
    private GameObject textFieldObject;
    private TextInput textInput;
    private void Awake()
    {
        // Awake requires an object tagged TextField that has a TextInput component, because Update
        // reads its input field every frame.
        this.textFieldObject = GameObject.FindWithTag("TextField");
        this.textInput = textFieldObject.GetComponent<TextInput>();
    }
    void Update()
    {
        if (!textInput.inputField.isFocused)
        {
            PanCamera();
            RecenterCamera();
            ZoomCamera();
            ClickToFocus();
            if (useEdgeScrolling)
            {
                EdgeScrollCamera();
            }

            if (useDragPanning)
            {
                DragPanCamera();
            }
        }
    }

    private void PanCamera()
    {
        Vector3 panDirection = new Vector3(0,0,0);
        // Keys are checked in order, so holding W and S together pans down, and holding A and D
        // together pans right.
        if (Input.GetKey(KeyCode.W))
        {
            panDirection.y = 1f;
        }
        if (Input.GetKey(KeyCode.S))
        {
            panDirection.y = -1f;
        }
        if (Input.GetKey(KeyCode.A))
        {
            panDirection.x = -1f;
        }
        if (Input.GetKey(KeyCode.D))
        {
            panDirection.x = 1f;
        }

        MoveCamera(panDirection);
    }

    private void EdgeScrollCamera()
    {
        Vector3 panDirection = new Vector3(0,0,0);
        // This is the width in pixels of the zone at each screen edge; a cursor in a corner
        // scrolls on both axes.
        int edgeScrollSize = 20;
        if (Input.mousePosition.x < edgeScrollSize)
        {
            panDirection.x = -1f;
        }
        if (Input.mousePosition.y < edgeScrollSize)
        {
            panDirection.y = -1f;
        }
        if (Input.mousePosition.x > Screen.width - edgeScrollSize)
        {
            panDirection.x = 1f;
        }
        if (Input.mousePosition.y > Screen.height - edgeScrollSize)
        {
            panDirection.y = 1f;
        }

        MoveCamera(panDirection);
    }

    private void DragPanCamera()
    {
        Vector3 panDirection = new Vector3(0,0,0);
        // Button 1 is the right button; the position is stored on the press so the first drag
        // frame measures movement from that point.
        if (Input.GetMouseButtonDown(1))
        {
            dragPanActive = true;
            lastMousePosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(1))
        {
            dragPanActive = false;
        }
        if (dragPanActive)
        {
            // Example: a 10-pixel move gives 5 units of direction, which MoveCamera then scales by
            // 50 and deltaTime.
            Vector2 mouseMovementDelta = (Vector2)Input.mousePosition - lastMousePosition;
            float dragPanSpeed = 0.5f;
            panDirection.x = mouseMovementDelta.x * dragPanSpeed;
            panDirection.y = mouseMovementDelta.y * dragPanSpeed;

            lastMousePosition = Input.mousePosition;
        }

        MoveCamera(panDirection);
    }

    private void MoveCamera(Vector3 panDirection) {
        float panSpeed = 50f;
        transform.position += panDirection * panSpeed * Time.deltaTime;
    }
    private void ZoomCamera()
    {
        // Each scroll step changes the target by 5 degrees; invertZoom swaps which scroll
        // direction narrows the view.
        if (Input.mouseScrollDelta.y > 0)
        {
            if (!invertZoom)
            {
                targetFOV -= 5;
            }
            else
            {
                targetFOV += 5;
            }
        }
        if (Input.mouseScrollDelta.y < 0)
        {
            if (!invertZoom)
            {
                targetFOV += 5;
            }
            else
            {
                targetFOV -= 5;
            }
        }
        // The target stays between 40 and 140 degrees, so repeated scrolling stops at those
        // limits.
        targetFOV = Mathf.Clamp(targetFOV, 40, 140);

        // Each frame closes a 10*deltaTime share of the remaining gap, which is about a sixth at
        // 60 fps.
        virtualCamera.m_Lens.FieldOfView = Mathf.Lerp(virtualCamera.m_Lens.FieldOfView, targetFOV, 10f * Time.deltaTime);
    }

    private void RecenterCamera()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            transform.position = rootNode.position;
            targetFOV = 70;
        }
    }

    private void ClickToFocus()
    {
        // The ray goes from the main camera through the cursor, and only a left-button press on a
        // frame where the ray hits something counts.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit raycastHit) && Input.GetMouseButtonDown(0))
        {
            Node clickedNode = raycastHit.transform.gameObject.GetComponent<Node>();
            if (clickedNode != null && clickedNode.IsRevealed() == true)
            {
                AkSoundEngine.PostEvent("play_ui_select", gameObject);
                transform.position = raycastHit.transform.position;
                // This zooms in closer than the default 70 and selects the node unless it is
                // already selected.
                targetFOV = 55;
                if (clickedNode != PlayerController.GetSelectedNode()) {
                    PlayerController.SetSelectedNode(clickedNode);
                }
            }
        }
    }

    float targetFOV = 70;
    [SerializeField] private CinemachineVirtualCamera virtualCamera;
    [SerializeField] private Transform rootNode;
}
