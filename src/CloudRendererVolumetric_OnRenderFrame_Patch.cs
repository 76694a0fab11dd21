/*
 * Before each volumetric cloud frame renders, makes the cloud shader program current and uploads
 * every prefixed float setting of the shared configuration as a uniform named exactly after its
 * field. The fields are found by reflection once, when the patch class is first used. Each field's
 * accessor is compiled into a delegate, so the per-frame upload runs plain delegate calls instead
 * of reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using FluffyClouds;
using HarmonyLib;
using Vintagestory.API.Client;
using CylaLor;

[HarmonyPatch(typeof(CloudRendererVolumetric), "OnRenderFrame")]
public class CloudRendererVolumetric_OnRenderFrame_Patch
{
    private const string UniformPrefix = "swg_";

    /// <summary>
    /// Only float fields whose names start with the prefix become uniforms, so a new setting must
    /// have both to reach the shader.
    /// </summary>
    private static readonly List<(string name, Func<ShaderCloudSetting, float> getter)> UniformGetters =
        BuildUniformGetters();

    [HarmonyPrefix]
    private static void Prefix(IShaderProgram ___program, ICoreClientAPI ___capi)
    {
        // Uniform calls go to the active program, so it is made current first.
        ___program.Use();

        ApplyConfigUniforms(___program, CylaLorModSystem.config);

        ApplyGameUniforms(___program, ___capi);
    }

    private static void ApplyConfigUniforms(IShaderProgram program, ShaderCloudSetting config)
    {
        foreach (var (name, getter) in UniformGetters)
        {
            program.Uniform(name, getter(config));
        }
    }

    private static void ApplyGameUniforms(IShaderProgram program, ICoreClientAPI capi)
    {
        var calendar = capi.World.Calendar;
        var playerCamPos = capi.World.Player.Entity.CameraPos;
        var spawnPos = capi.World.DefaultSpawnPosition;
    }

    /// <summary>
    /// Builds one compiled getter per matching field. For example, field swg_cloudDensity yields
    /// uniform "swg_cloudDensity", with the prefix kept.
    /// </summary>
    private static List<(string name, Func<ShaderCloudSetting, float> getter)> BuildUniformGetters()
    {
        var instance = Expression.Parameter(typeof(ShaderCloudSetting));
        return typeof(ShaderCloudSetting).GetFields()
            .Where(field => field.FieldType == typeof(float) && field.Name.StartsWith(UniformPrefix))
            .Select(field => (
                field.Name,
                Expression.Lambda<Func<ShaderCloudSetting, float>>(Expression.Field(instance, field), instance)
                    .Compile()
            ))
            .ToList();
    }
}
