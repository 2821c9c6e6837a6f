/*
 * Animates one slot-machine reel. init fills each slot with an icon made from a shuffled list of
 * the machine's reward prefabs. start_spin begins a free spin and records the rotation that shows
 * the target reward. start_spin_down lets the spin coroutine ease into that rotation over a set
 * time, play a stop sound partway and raise on_reel_stopped_event. Icons are matched to rewards by
 * GameObject name. reset_reel_icons turns the reel once, swaps in icons for rewards the reel does
 * not show yet, and turns it once more.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Reel : MonoBehaviour
{
   
        /// <summary>
        /// Slot i sits at i * -22.5 degrees about X, e.g. slot 3 at -67.5; sixteen slots of this
        /// size make a full turn.
        /// </summary>
        private const float SLOT_REEL_DELTA_DEGREES = -22.5f; //this is a magic number -- it's the number of degrees each slot of the reel spans

        [SerializeField]float m_spin_speed_degrees = 360;
        [SerializeField]float m_spin_down_loops = 2;
        [SerializeField]float m_spin_down_time_seconds = 1;
        [SerializeField]GameObject[] m_reel_slots;
        [SerializeField]float m_percent_before_sound = 0.6f;

        private float m_spin_speed_radians = 0;
        private GameObject[] m_reel_slot_icons;
        private bool m_start_spin_down = false;
        private int m_displayed_reward_index = 0;
    
        private MiniGameReward m_final_target_reward = null;
        private Quaternion m_final_rotation = Quaternion.identity;
        private Sound.SoundFX m_reel_stop_sound = Sound.SoundFX.None;
        private Transform m_reel_transform = null;
        private MiniGameSlots m_slot_machine = null;
        private int m_next_reward_index = 0;

        public event Action on_reel_stopped_event;

        public bool IsSpinning
        {
            get;
            private set;
        }

        public float SpinDownTime { get { return m_spin_down_time_seconds; } }

        public void init(MiniGameSlots slot_machine, int first_reward_displayed, Sound.SoundFX sound)
        {
            m_slot_machine = slot_machine;
            m_reel_transform = transform;
            m_reel_stop_sound = sound;
            m_spin_speed_radians = m_spin_speed_degrees * Mathf.Deg2Rad;

            m_reel_slot_icons = new GameObject[m_reel_slots.Length];
            List<GameObject> slot_icon_possibilities = new List<GameObject>();
            foreach (MiniGameReward reward in m_slot_machine.AvailableRewards)
            {
                slot_icon_possibilities.Add(reward.RewardIconPrefab);
            }

            // reset_icons starts replacing slots from this index, just past the number of rewards.
            m_next_reward_index = slot_icon_possibilities.Count;

            // A Fisher-Yates shuffle. Range(int, int) excludes its upper bound, so each position
            // swaps with itself or with a later one.
            for (int i = 0; i < slot_icon_possibilities.Count; i++)
            {
                int random_index = UnityEngine.Random.Range(i, slot_icon_possibilities.Count);
                GameObject temp = slot_icon_possibilities[i];
                slot_icon_possibilities[i] = slot_icon_possibilities[random_index];
                slot_icon_possibilities[random_index] = temp;
            }

            int slot_index = 0;
            int possibility_index = 0;
            // The shuffled icons are repeated in order until every slot is filled. On the last
            // slot, element 0 would repeat slot 0's icon next to it across the wrap, so element 1
            // is used instead. Example: 4 slots with [A,B,C] gives A B C B. This needs at least
            // two rewards whenever that case occurs.
            while (slot_index < m_reel_slots.Length)
            {
                if (possibility_index >= slot_icon_possibilities.Count)
                {
                    possibility_index = 0;
                }

                GameObject prefab_to_use = slot_icon_possibilities[possibility_index];

                //make sure we don't have a repeat at the wrap-around
                if (slot_index == m_reel_slots.Length - 1 && possibility_index == 0)
                {
                    prefab_to_use = slot_icon_possibilities[possibility_index + 1];
                }

                m_reel_slot_icons[slot_index] = create_icon(prefab_to_use, m_reel_slots[slot_index].transform);
                slot_index++;
                possibility_index++;
            }
        }

        private GameObject create_icon(GameObject prefab, Transform parent)
        {
            GameObject obj = (GameObject)UnityEngine.Object.Instantiate(prefab);
            // The parent is set first and the local pose zeroed, so the icon sits at its slot's
            // origin.
            obj.name = obj.name.Replace("(Clone)", string.Empty); //so that we can compare these reward icon gameobjects to prefabs
            obj.transform.parent = parent;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            return obj;
        }

        /// <summary>
        /// Ignored while a spin runs. The coroutine only reads m_final_rotation after spin-down, so
        /// setting it after StartCoroutine is in time. A match at slot 2 gives Euler(-45,0,0). If
        /// no icon name matches, the previous rotation is kept.
        /// </summary>
        public void start_spin(MiniGameReward final_target)
        {
            if (!IsSpinning)
            {
                m_final_target_reward = final_target;
                StartCoroutine(play_spin_animation());
                for (int i = 0; i < m_reel_slot_icons.Length; i++)
                {
                    if (m_reel_slot_icons[i].name == m_final_target_reward.RewardIconPrefab.name)
                    {
                        m_displayed_reward_index = i;
                        m_final_rotation = Quaternion.Euler(m_displayed_reward_index * SLOT_REEL_DELTA_DEGREES, 0, 0);
                        break;
                    }
                }
            }
        }

        public void reset_reel_icons()
        {
            StartCoroutine(reset_reel_icons_coroutine());
        }

        /// <summary>
        /// Both turns start from the final rotation, and the icons change between them.
        /// </summary>
        private IEnumerator reset_reel_icons_coroutine()
        {
            float start_x = switch_x_to_identity_euler_space(m_final_rotation.eulerAngles.x, m_final_rotation.eulerAngles.y);
            yield return(StartCoroutine(rotate_once(start_x)));
            reset_icons();
            yield return (StartCoroutine(rotate_once(start_x)));
    }


        /// <summary>
        /// Always runs for about one second of frame time and then snaps exactly back to start_x.
        /// </summary>
        private IEnumerator rotate_once(float start_x)
        {
            float time_sum = 0;
            float current_x = start_x;
            while (time_sum < 1)
            {
                // The step is scaled by deltaTime, so the reel makes one full turn per second. The loop
                // wraps it back into 0..360.
                current_x = current_x - (360.0f * Time.deltaTime);
                if (current_x < 0.0f)
                {
                    current_x = current_x + 360f;
                }
                m_reel_transform.localRotation = Quaternion.Euler(current_x, 0, 0);
                yield return new WaitForEndOfFrame();
                time_sum += Time.deltaTime;
            }
            m_reel_transform.localRotation = Quaternion.Euler(start_x, 0, 0);
        }

        /// <summary>
        /// For each reward prefab with no same-named icon on the reel, the slot at
        /// m_next_reward_index is overwritten and the index advances. The index is never reset, so
        /// later calls continue from where the last one stopped.
        /// </summary>
        private void reset_icons()
        {
            List<GameObject> slot_icon_possibilities = new List<GameObject>();
            foreach (MiniGameReward reward in m_slot_machine.AvailableRewards)
            {
                slot_icon_possibilities.Add(reward.RewardIconPrefab);
            }
            for (int i = 0; i < slot_icon_possibilities.Count; i++)
            {
                bool to_add = false;
                for (int j = 0; j < m_reel_slot_icons.Length; j++)
                {
                    if (slot_icon_possibilities[i].name == m_reel_slot_icons[j].name)
                    {
                        to_add = true;
                        break;
                    }
                }
                if (!to_add)
                {
                    UnityEngine.Object.Destroy(m_reel_slot_icons[m_next_reward_index]);
                    m_reel_slot_icons[m_next_reward_index] = create_icon(slot_icon_possibilities[i], m_reel_slots[m_next_reward_index].transform);
                    m_next_reward_index++;
                }
            }
        }

        /// <summary>
        /// Unity can report a rotation about X as (x, 180, 180). This converts x to the equivalent
        /// angle with y at 0: (30,180,180) gives 150, and (200,180,180) gives 540-200 = 340.
        /// </summary>
        private float switch_x_to_identity_euler_space(float x, float y)
        {
            if (Mathf.Approximately(y, 180.0f))
            {
                if (x > 180.0f)
                {
                    x = 540.0f - x;
                }
                else
                {
                    x = 180.0f - x;
                }
            }
            return x;
        }

        /// <summary>
        /// Spins freely until start_spin_down sets the flag, then eases into the target.
        /// </summary>
        private IEnumerator play_spin_animation()
        {
            if (IsSpinning)
            {
                yield break;
            }

            IsSpinning = true;
            while(!m_start_spin_down)
            {
                // The frame delta is used as a divisor, so frames with a zero delta skip the
                // rotation.
                if (!MathHelper.is_zero(Time.deltaTime)) {
                    m_reel_transform.Rotate(-m_spin_speed_radians/Time.deltaTime, 0, 0);
                }

                yield return new WaitForEndOfFrame();
            }

            Quaternion start_local_rotation = m_reel_transform.localRotation;
            float start_local_rotation_x = switch_x_to_identity_euler_space(start_local_rotation.eulerAngles.x, start_local_rotation.eulerAngles.y);
            float final_local_rotation_x = switch_x_to_identity_euler_space(m_final_rotation.eulerAngles.x, m_final_rotation.eulerAngles.y);
            // Rotating back by this amount lands exactly on the target after the set number of
            // loops. Example: 2 loops, start 100 and final 315 give 720 - 215 = 505 to rotate, so
            // the end is -405, which is 315 modulo 360.
            float total_x_to_rotate = m_spin_down_loops * 360.0f - (final_local_rotation_x - start_local_rotation_x);          
            float end_local_rotation_x = start_local_rotation_x - total_x_to_rotate;

            bool sound_played = false;

            float time_sum = 0.0f;

            while (time_sum < 1.0f)
            {               
                // Sine ease-out: time 0 gives start, time 1 gives end, and the speed falls to zero
                // at the end. The stop sound fires once the normalized time reaches
                // m_percent_before_sound.
                m_reel_transform.localRotation = Quaternion.Euler(spin_down_equation(start_local_rotation_x, end_local_rotation_x, time_sum) % 360.0f, 0, 0);
                if (!sound_played && time_sum >= m_percent_before_sound)
                {
                    MonoBehaviourSingleton<Sound>.Instance.play_sfx(m_reel_stop_sound);
                    sound_played = true;
                }

                yield return new WaitForEndOfFrame();

                // Normalizes elapsed time so the loop lasts m_spin_down_time_seconds.
                time_sum += Time.deltaTime / m_spin_down_time_seconds;
            }

            // Snapping to the exact target removes any overshoot from the last frame step.
            // Clearing both flags lets the next spin start, and listeners are told only after
            // that.
            m_reel_transform.localRotation = m_final_rotation;
            IsSpinning = false;
            m_start_spin_down = false;

            if (on_reel_stopped_event != null)
            {
                on_reel_stopped_event();
            }
        }

        private float spin_down_equation(float start, float end, float x)
        {
            return (end - start) * Mathf.Sin(Mathf.PI / 2 * x) + start;
        }

        /// <summary>
        /// If called while no spin runs, the flag stays set and the next spin goes straight into
        /// its spin-down.
        /// </summary>
        public void start_spin_down()
        {
            m_start_spin_down = true;
        }
}
