/*
 * Tints the object's mesh yellow while the cursor is over its collider and restores the color read
 * in Start when the cursor leaves.
 */
using UnityEngine;

public class MouseSelectEffect : MonoBehaviour
{
   private Color m_MouseOverColor = Color.yellow;
   private Color m_OriginalColor;
   private MeshRenderer m_Renderer;

   void Start()
   {
       m_Renderer = GetComponent<MeshRenderer>();
       m_OriginalColor = m_Renderer.material.color;
   }

   void OnMouseOver()
   {
       m_Renderer.material.color = m_MouseOverColor;
   }

   void OnMouseExit()
   {
       m_Renderer.material.color = m_OriginalColor;
   }
}
