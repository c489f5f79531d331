/*
 * Drives a one-off vertical jump through a CharacterController. OnReadyJump zeroes the velocity
 * and enables the component, and OnJump sets the upward velocity and starts the arc. Update then
 * moves and applies gravity each frame until the controller reports grounded. It then fires the
 * Idle trigger and disables itself.
 */
using UnityEngine;
namespace ArLib
{
    public class JumpAnimalsUp : MonoBehaviour
    {

        public float jumpForce = 1600f;
        public float gravity = 2200f;
        float verticalVelocity = 0.0f;

        CharacterController controller;
        bool isStart = false;
        Animator animator;
        void Start()
        {
            animator = GetComponent<Animator>();
            controller = GetComponent<CharacterController>();
        }
        void Update()
        {
            if (!isStart) return;
            Vector3 moveVector = Vector3.zero;
            bool grounded = IsGrounded();
            moveVector.y = verticalVelocity;
            // The move happens before gravity is applied, so the first frame uses the full
            // jumpForce; for example 1600 up, and after 0.1 s the velocity is 1600 - 2200*0.1 =
            // 1380.
            controller.Move(moveVector * Time.deltaTime);

            if (controller.isGrounded == false)
            {
                verticalVelocity -= gravity * Time.deltaTime;
            }
            else if (controller.isGrounded == true)
            {
                animator.SetTrigger("Idle");
                isStart = false;

                // Disabling stops Update after landing; OnReadyJump, or MoverScript at the end of
                // a move, turns the component back on.
                this.enabled = false;
            }
        }
        public void OnJump()
        {
            verticalVelocity = jumpForce;
            isStart = true;
        }
        public void OnReadyJump()
        {
            verticalVelocity = 0;
            this.enabled = true;
        }
        private bool IsGrounded()
        {
            Ray ray = new Ray(new Vector3(controller.bounds.center.x, (controller.bounds.center.y - controller.bounds.extents.y), controller.bounds.center.z), Vector3.down);
            Debug.DrawRay(ray.origin, ray.direction, Color.cyan, 100000);
            return Physics.Raycast(ray, 0.3f);
        }

    }
}
