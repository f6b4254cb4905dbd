using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class AdvancedMB : MonoBehaviour
{
    public class AutoFill : Attribute { }

    /// <summary>
    /// Calls UnityEngine.Object's == operator, which treats destroyed objects as null, unlike a
    /// plain reference check on the boxed field value.
    /// </summary>
    static MethodInfo unitysDirtyHack { get; } = typeof(UnityEngine.Object).GetMethod("op_Equality");
    /// <summary>
    /// Found by name prefix, so renaming SetListField breaks Populate.
    /// </summary>
    static MethodInfo setList { get; } = typeof(AdvancedMB).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                                                           .First(x=>x.Name.StartsWith("SetListField"));
    
    /// <summary>
    /// Populates fields that can be found or are lists of given things and are marked with the AutoFill attribute.
    /// </summary>
    public void Populate()
    {
        void SetField(FieldInfo field, Type fieldType)
        {
            // Only fills fields that are null or destroyed, so values assigned in the inspector
            // are kept.
            if ((bool) unitysDirtyHack.Invoke(null, new[] {field.GetValue(this), null}))
            {
                field.SetValue(this, GetComponentInChildren(fieldType,true));
            }
        }
        
        
        // Only non-public fields declared on this runtime type are scanned. Public fields are
        // skipped even with AutoFill.
        var fields = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (FieldInfo field in fields)
        {
            var fieldType = field.FieldType;
            // Value types cannot hold a component reference.
            if(fieldType.IsValueType) continue;
            if (field.GetCustomAttribute<AutoFill>() == null) continue;
            
            if (typeof(Component).IsAssignableFrom(fieldType))
            {
                SetField(field, fieldType);
            }
            else if (fieldType.GetInterfaces()
                              .FirstOrDefault(i => i.IsGenericType
                                     && i.GetGenericTypeDefinition() == typeof(IList<>)
                                     && typeof(Component).IsAssignableFrom(i.GetGenericArguments()[0])) is Type list
            )
            {
                // The element type comes from the field's IList<> interface, e.g. List<Collider>
                // and Collider[] give Collider.
                setList.MakeGenericMethod(list.GetGenericArguments()[0]).Invoke(this, new object[] {this, field});
            }
        }
    }
    
    [UsedImplicitly]
    void SetListField<T>(Component host, FieldInfo field)
    {
        // Includes inactive children and the host itself, and replaces any existing list. An array
        // field gets an array, any other list field a new list of its own type.
        var found = host.GetComponentsInChildren<T>(true);
        if (field.FieldType.IsArray) field.SetValue(this, found);
        else field.SetValue(this, ((IList<T>) Activator.CreateInstance(field.FieldType))._A(l => found.IEnumForEach(l.Add)));
    }

    /// <summary>
    /// Subclasses overriding Awake must call base.Awake or their fields stay unfilled.
    /// </summary>
    protected virtual void Awake(){ Populate();}
    
    public UtilityCoroutineBuilder BuildDurationCR(float duration) => UtilityCoroutineBuilder.Duration(this, duration);
    public UtilityCoroutineBuilder BuildInfiniteCR() => UtilityCoroutineBuilder.Infinite(this);
    public UtilityCoroutineBuilder BuildFrameCR(int frames = 0) => UtilityCoroutineBuilder.Frames(this, frames);
}
