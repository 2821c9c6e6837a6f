/*
 * Drives a machine's visual reactions to shakes by mapping each effect type to a shader-parameter
 * transition, an animation clip and a particle system set in the inspector. Awake records the
 * starting value of the shader parameter on each shared material and subscribes to shake-point
 * changes. The shake listener picks the full-moon or standard effect type, and play_effects starts
 * one coroutine per material to move the parameter toward its target. stop_effects and OnDestroy
 * write the cached starting values back, so the dictionaries filled in Awake are the state both
 * depend on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class HauntedMachineAnimation : MonoBehaviourSingleton<HauntedMachineAnimation> {
	
	/// <summary>
	/// Per effect type, one shader parameter to drive on the materials of the listed renderers;
	/// TargetValue is the end value, and TransitionSpeed is passed to play_shader_effect as its
	/// duration in seconds.
	/// </summary>
	[System.Serializable]
	private class MachineShaderEffectsData {
		public HauntedMachineEffectsType EffectType;
		public Renderer[] RendererForMaterial = null;
		public string ShaderParameterName = string.Empty;
		public float TargetValue = 0f; // If I ever need more than 1 value, I can refactor this, but for all known intents and purposes 1 value is all I need.
		public float TransitionSpeed = 0f;

		/// <summary>
		/// Filled in Awake: each distinct shared material that has the parameter, mapped to its
		/// value at startup; it stays null when no renderer had a material, and play and stop then
		/// skip the shader part.
		/// </summary>
		public Dictionary<Material, float> m_materials_cached_values
		{
			get;
			set;
		}
	}
	/// <summary>
	/// Clip is played and stopped by name on AnimationPlayer; nothing happens unless both are set.
	/// </summary>
	[System.Serializable]
	private class MachineAnimationEffectsData {
		public HauntedMachineEffectsType EffectType;
		public Animation AnimationPlayer = null;
		public AnimationClip Clip = null;
	}
	[System.Serializable]
	private class MachineParticleEffectsData {
		public HauntedMachineEffectsType EffectType;
		public ParticleSystem Particles = null;
	}
	[SerializeField]
	MachineShaderEffectsData[] m_machine_shader_effects_data = null;
	[SerializeField]
	MachineAnimationEffectsData[] m_machine_animation_effects_data = null;
	[SerializeField]
	MachineParticleEffectsData[] m_machine_particle_effects_data = null;
	
	/* UNITY FUNCTIONS */
	void Awake () {
		MonoBehaviourSingleton<HauntedMachineAnimation>.Instance = this;
		foreach (MachineShaderEffectsData shader_effect_data in m_machine_shader_effects_data) {
			foreach (Renderer rend in shader_effect_data.RendererForMaterial)
			{
				// sharedMaterial is read instead of material, so no per-renderer copy is made and
				// later writes reach every renderer using that material.
				Material mat = rend.sharedMaterial;
				if (null != mat)
				{
					if (null == shader_effect_data.m_materials_cached_values)
					{
						shader_effect_data.m_materials_cached_values = new Dictionary<Material, float>();
					}
					if (false == mat.HasProperty(shader_effect_data.ShaderParameterName))
					{ // Handles the strange case such as machine "wave1"'s renderer incorrectly referencing Cube0.
						continue;
					}
					// A material shared by two renderers in the same effect is cached only once.
					shader_effect_data.m_materials_cached_values[mat] = mat.GetFloat(shader_effect_data.ShaderParameterName);
				}
			}
		}
		ShakeSystem.on_shake_points_changed_event += shake_points_listener;
	}

	void OnDestroy()
	{
		// With no shader entries configured there are no cached values to restore.
		if (0 == m_machine_shader_effects_data.Length) {
			return;
		}
		ShakeSystem.on_shake_points_changed_event -= shake_points_listener;
		foreach (MachineShaderEffectsData shader_effect_data in m_machine_shader_effects_data) {
			if (null == shader_effect_data.m_materials_cached_values) {
				continue;
			}
			// Writes each startup value back so changes made during play do not stay on the shared
			// materials after this object is destroyed.
			foreach(KeyValuePair<Material, float> mat_val in shader_effect_data.m_materials_cached_values) {
				mat_val.Key.SetFloat(shader_effect_data.ShaderParameterName, mat_val.Value);
			}
		}
	}
	// Note that this does not call the effect_complete_response Actions() for a specific effect type. It could be added as a param if needed.
	public void play_effects(HauntedMachineEffectsType effects_type)
	{
		MachineShaderEffectsData shader_effect_data = null;
		// In each of the three arrays only the first entry with a matching EffectType is used; a
		// type absent from an array just skips that kind of effect.
		shader_effect_data = System.Linq.Enumerable.FirstOrDefault(m_machine_shader_effects_data, x=>x.EffectType == effects_type);
		
		if (null != shader_effect_data && null != shader_effect_data.m_materials_cached_values)
		{
			foreach (KeyValuePair<Material, float> mat_val in shader_effect_data.m_materials_cached_values) {
				// One coroutine per cached material, all started in the same frame and running
				// side by side.
				StartCoroutine(play_shader_effect(mat_val.Key, shader_effect_data.ShaderParameterName, shader_effect_data.TargetValue, shader_effect_data.TransitionSpeed));
			}
		}
		
		MachineAnimationEffectsData animation_effect_data = System.Linq.Enumerable.FirstOrDefault(m_machine_animation_effects_data, x=>x.EffectType == effects_type);
		if (null != animation_effect_data)
		{
			play_animation(animation_effect_data);
		} 
		
		MachineParticleEffectsData particle_effect_data = System.Linq.Enumerable.FirstOrDefault(m_machine_particle_effects_data, x=>x.EffectType == effects_type);
		if (null != particle_effect_data)
		{
			particle_effect_data.Particles.Play();
		}
	}

	public void stop_effects(HauntedMachineEffectsType effects_type)
	{
		MachineShaderEffectsData shader_effect_data = null;
		shader_effect_data = System.Linq.Enumerable.FirstOrDefault(m_machine_shader_effects_data, x=>x.EffectType == effects_type);
		
		// Restores the cached startup values at once, with no transition back.
		if (null != shader_effect_data && null != shader_effect_data.m_materials_cached_values)
		{
			foreach (KeyValuePair<Material, float> mat_val in shader_effect_data.m_materials_cached_values) {
				mat_val.Key.SetFloat (shader_effect_data.ShaderParameterName, mat_val.Value);
			}
		}
				
		MachineAnimationEffectsData animation_effect_data = System.Linq.Enumerable.FirstOrDefault(m_machine_animation_effects_data, x=>x.EffectType == effects_type);
		if (null != animation_effect_data)
		{
			stop_animation(animation_effect_data);
		} 
		
		MachineParticleEffectsData particle_effect_data = System.Linq.Enumerable.FirstOrDefault(m_machine_particle_effects_data, x=>x.EffectType == effects_type);
		if (null != particle_effect_data)
		{
			particle_effect_data.Particles.Stop();
		}
	}
	private void play_animation(MachineAnimationEffectsData play_this)
	{
		if (null != play_this.AnimationPlayer && null != play_this.Clip)
		{
			play_this.AnimationPlayer.Play(play_this.Clip.name);
		}
	}
	
	private void stop_animation(MachineAnimationEffectsData stop_playing_this)
	{
		if (null != stop_playing_this.AnimationPlayer && null != stop_playing_this.Clip)
		{
			// Stop is only called while this clip is playing.
			if (stop_playing_this.AnimationPlayer.IsPlaying(stop_playing_this.Clip.name))
			{
				stop_playing_this.AnimationPlayer.Stop(stop_playing_this.Clip.name);
			}
		}
	}

	/* COROUTINES */
	
	private IEnumerator play_shader_effect(Material which_material, string which_variable, float target_value, float how_long)
	{
		// A null material, an empty parameter name, a material lacking the parameter or a negative
		// duration ends the coroutine with no change; a zero duration jumps straight to the target
		// below.
		if (null == which_material || string.IsNullOrEmpty(which_variable) || false == which_material.HasProperty(which_variable) || 0f > how_long)
		{
			yield break;
		}
		
		if (0f == how_long)
		{
			which_material.SetFloat(which_variable, target_value);
			yield break;
		}
		
		float starting_value = which_material.GetFloat(which_variable); 
		float current_value = starting_value;
		// going_down is true when the value must rise toward the target. Example: start 0, target
		// 1, how_long 2 and frames of 0.5 s add 0.25 each, reaching 1 after four frames; the
		// clamps make the exact equality in the loop condition reachable.
		bool going_down = (target_value > current_value);
		
		while (current_value != target_value)
		{	
			if (going_down)
			{
				// Each frame adds the frame's share of the distance from start to target, a
				// linear step, until the value is clamped at the target.
				current_value += (target_value - starting_value) * Time.deltaTime / how_long;
				if (current_value > target_value)
				{
					current_value = target_value;
				}
			}
			else
			{
				current_value -= (starting_value - target_value) * Time.deltaTime / how_long;
				if (current_value < target_value)
				{
					current_value = target_value;
				}
			}
			
			which_material.SetFloat(which_variable, current_value);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Only shake-button presses and device shakes trigger an effect; other transaction types do
	/// nothing.
	/// </summary>
	private void shake_points_listener(int old_shake_points, ShakeSystem.ShakePointsTransactionType transaction_type) {
		if (ShakeSystem.ShakePointsTransactionType.ShakeButtonPress == transaction_type ||
			ShakeSystem.ShakePointsTransactionType.ShakeDevice == transaction_type) {
			// Full moon mode selects FullMoonShake in place of StandardShake.
			if (MonoBehaviourSingleton<FullMoonMode>.Instance.m_full_moon_mode_is_active) {
				play_effects(HauntedMachineEffectsType.FullMoonShake);
			} else {
				play_effects(HauntedMachineEffectsType.StandardShake);
			}
		}
	}
}
