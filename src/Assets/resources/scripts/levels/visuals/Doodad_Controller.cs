/*
 * Spawns sprite doodads as children of this object, using a palette of sprites and per-doodad
 * placement data. It tracks the spawned objects so they can be tinted together or destroyed.
 * set_doodad_sprites must come before create_doodad or get_index_for_sprite, since both index the
 * palette, and reset sets the palette back to null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace N_combat_path
{
    public class Doodad_Controller : MonoBehaviour
    {
        /// <summary>
        /// Palette that the sprite indices in Doodad_Instance_Data point into; it is a copy, so
        /// later edits to the caller's list do not reach it.
        /// </summary>
        private List<Sprite> m_sprites;
        private List<GameObject> m_doodad_instances;

        private void OnEnable()
        {
            // Each time the controller is enabled it returns to its parent's origin, and the
            // doodads' local positions are offsets from that point.
            transform.localPosition = Vector3.zero;
        }

        public void set_doodad_sprites(List<Sprite> sprites)
        {
            if (sprites != null)
            {
                m_sprites = new List<Sprite>(sprites);
            }
            else
            {
                m_sprites = new List<Sprite>();
            }
        }

        public int get_index_for_sprite(Sprite sprite)
        {
            // Gives -1 for a sprite that is not in the palette.
            return m_sprites.IndexOf(sprite);
        }

        public List<GameObject> get_doodad_instances()
        {
            if (m_doodad_instances != null)
            {
                return new List<GameObject>(m_doodad_instances);
            }

            return new List<GameObject>();
        }

        public GameObject create_doodad(Doodad_Instance_Data data,
                                        HideFlags hide_flags = HideFlags.None)
        {
            // A sprite index outside the palette throws ArgumentOutOfRangeException.
            Sprite sprite = m_sprites[data.get_sprite_index()];
            GameObject sprite_object = null;
            sprite_object = new GameObject(sprite.name);
            sprite_object.transform.parent = transform;

            sprite_object.transform.localPosition = data.get_world_position();
            sprite_object.transform.localRotation = data.get_local_rotation();
            sprite_object.transform.localScale = data.get_local_scale();

            SpriteRenderer renderer = sprite_object.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            // Order 1 draws doodads above sprites at the default order 0 in the same sorting
            // layer; the effects material is applied only when that controller exists, and
            // otherwise the renderer keeps its default.
            renderer.sortingOrder = 1;
            if (Effects_Controller.GS() != null)
            {
                renderer.sharedMaterial = Effects_Controller.GS().get_default_sprite_material();
            }

            if (data.get_should_face_camera())
            {
                Face_Camera_Component face_component = sprite_object.AddComponent<Face_Camera_Component>();
                face_component.set_target(sprite_object.transform);
            }

            if (m_doodad_instances == null)
            {
                m_doodad_instances = new List<GameObject>();
            }
            m_doodad_instances.Add(sprite_object);

            return sprite_object;
        }

        public void remove_doodad(GameObject doodad_instance)
        {
            if (m_doodad_instances != null)
            {
                // Only stops tracking the object and does not destroy it, so later tints and reset
                // skip it and the caller owns it.
                m_doodad_instances.Remove(doodad_instance);
            }
        }

        public void set_tint(float tint)
        {
            Color color = new Color(tint, tint, tint);
            if (m_doodad_instances != null)
            {
                foreach (GameObject go in m_doodad_instances)
                {
                    SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
                    // A property block sets the colour on this renderer alone, leaving the shared
                    // material unchanged; reading the current block first keeps its other values,
                    // and alpha stays 1 from the three-argument Color.
                    MaterialPropertyBlock block = new MaterialPropertyBlock();
                    renderer.GetPropertyBlock(block);
                    block.SetColor("_Color", color);
                    renderer.SetPropertyBlock(block);
                }
            }
        }

        public void reset()
        {
            // Drops the palette, so it must be set again, and destroys every tracked doodad at
            // once; DestroyImmediate also works outside play mode.
            m_sprites = null;
            if (m_doodad_instances != null)
            {
                foreach (GameObject go in m_doodad_instances)
                {
                    GameObject.DestroyImmediate(go);
                }

                m_doodad_instances.Clear();
            }
        }
    }
}
