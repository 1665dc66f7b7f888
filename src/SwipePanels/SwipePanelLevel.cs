/*
 * Drags this panel sideways with the mouse while isOn. Its x eases toward the pointer's horizontal
 * travel since the drag began and is held between leftBorderX and half the screen width.
 * SetActiveSwipe starts and stops the drag.
 */
using UnityEngine;

namespace SwipePanels
{
    public class SwipePanelLevel : MonoBehaviour
    {
        public float speed = 1;
        public bool isOn;
        public float leftBorderX;

        private Transform tr;
        private RectTransform rtr;

        private Vector3 target;
        private Vector3 targetStart;
        private Vector3 posStart;
        private Vector3 posDelta;
        private float px;

        void Awake()
        {
            tr = GetComponent<Transform>();
            rtr = GetComponent<RectTransform>();
        }

        public void SetActiveSwipe(bool b)
        {
            isOn = b;
            if (isOn)
            {
                // Pointer and panel positions are captured here, so Update measures travel from
                // the start of the drag.
                targetStart = Input.mousePosition;
                posStart = tr.position;
                px = tr.position.x;
            }
        }

        void Update()
        {
            if (isOn)
            {

                // Example: with the panel starting at x 100 and the pointer moved from 300 to 350,
                // the target x is 150, reached gradually at a rate of deltaTime times speed.
                target = posStart + new Vector3((Input.mousePosition - targetStart).x, 0, 0);

                px = Mathf.Lerp(px, target.x, Time.deltaTime * speed);
                tr.position = new Vector3(px, tr.position.y, tr.position.z);


                if (leftBorderX > tr.position.x)
                {
                    tr.position = new Vector3(leftBorderX, tr.position.y, tr.position.z);
                    px = leftBorderX;
                }
                else if (tr.position.x > Screen.width / 2)
                {
                    // Screen.width / 2 is integer division: a 1081-pixel screen gives 540.
                    tr.position = new Vector3(Screen.width / 2, tr.position.y, tr.position.z);
                    px = Screen.width / 2;
                }
            }
        }
    }
}
