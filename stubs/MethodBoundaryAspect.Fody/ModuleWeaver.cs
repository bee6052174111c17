// Stands in for the MethodBoundaryAspect.Fody weaver: wraps each method carrying an OnMethodBoundaryAspect in OnEntry / OnExit / OnException calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

/// <summary>
/// For each method with an attribute deriving from OnMethodBoundaryAspect, the woven body is:
/// <code>
/// var args = new MethodExecutionArgs { Instance = this, Method = ..., Arguments = new object[] { ... } };
/// var aspect = new TheAspect(ctor args) { Named = values };   // one per aspect, per call
/// aspect.OnEntry(args);
/// try { original body, each return storing its value and leaving }
/// catch (Exception e) { args.Exception = e; aspect.OnException(args); throw; }
/// args.ReturnValue = result; aspect.OnExit(args); return result;
/// </code>
/// Several aspects enter in declaration order and exit in reverse order. An async method returns
/// its Task at its first await, so OnExit gets that Task (async void methods: OnExit then, with null).
/// </summary>
public class ModuleWeaver : BaseModuleWeaver
{
    const string AspectBaseName = "MethodBoundaryAspect.Fody.Attributes.OnMethodBoundaryAspect";
    const string ArgsTypeName = "MethodBoundaryAspect.Fody.Attributes.MethodExecutionArgs";

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "netstandard";
        yield return "mscorlib";
        yield return "System.Runtime";
    }

    public override void Execute()
    {
        foreach (TypeDefinition type in ModuleDefinition.GetTypes().ToList())
        {
            foreach (MethodDefinition method in type.Methods.ToList())
            {
                if (!method.HasBody || method.IsConstructor)
                    continue;

                var aspects = new List<(CustomAttribute Attribute, TypeDefinition AspectBase)>();
                // Only attributes on the method itself count here. The real weaver also applies
                // aspects placed on a type or on the assembly.
                foreach (CustomAttribute attribute in method.CustomAttributes)
                {
                    TypeDefinition aspectBase = FindAspectBase(attribute.AttributeType);
                    if (aspectBase != null)
                        aspects.Add((attribute, aspectBase));
                }

                if (aspects.Count == 0)
                    continue;

                if (method.ReturnType.IsByReference)
                {
                    WriteError($"MethodBoundaryAspect stand-in: methods returning by reference are not woven ({method.FullName}).", method);
                    continue;
                }

                Weave(method, aspects);
                WriteDebug($"MethodBoundaryAspect stand-in: woven {method.FullName}");
            }
        }
    }

    static TypeDefinition FindAspectBase(TypeReference attributeType)
    {
        TypeDefinition type = attributeType.Resolve();
        while (type != null)
        {
            if (type.FullName == AspectBaseName)
                return type;
            type = type.BaseType?.Resolve();
        }
        return null;
    }

    void Weave(MethodDefinition method, List<(CustomAttribute Attribute, TypeDefinition AspectBase)> aspects)
    {
        TypeDefinition aspectBase = aspects[0].AspectBase;
        TypeDefinition argsType = aspectBase.Module.GetType(ArgsTypeName);
        MethodReference onEntry = Import(aspectBase, "OnEntry");
        MethodReference onExit = Import(aspectBase, "OnExit");
        MethodReference onException = Import(aspectBase, "OnException");
        MethodReference argsCtor = ModuleDefinition.ImportReference(argsType.GetConstructors().First(c => !c.IsStatic && c.Parameters.Count == 0));
        MethodReference setInstance = ImportSetter(argsType, "Instance");
        MethodReference setMethod = ImportSetter(argsType, "Method");
        MethodReference setArguments = ImportSetter(argsType, "Arguments");
        MethodReference setReturnValue = ImportSetter(argsType, "ReturnValue");
        MethodReference setException = ImportSetter(argsType, "Exception");

        TypeDefinition methodBase = FindTypeDefinition("System.Reflection.MethodBase");
        MethodReference getMethodFromHandle = ModuleDefinition.ImportReference(methodBase.Methods.First(m =>
            m.Name == "GetMethodFromHandle" && m.Parameters.Count == 2));
        TypeReference exceptionType = ModuleDefinition.ImportReference(FindTypeDefinition("System.Exception"));
        TypeReference objectType = ModuleDefinition.TypeSystem.Object;

        MethodBody body = method.Body;
        body.SimplifyMacros();
        body.InitLocals = true;
        ILProcessor il = body.GetILProcessor();

        bool returnsValue = method.ReturnType.MetadataType != MetadataType.Void;
        var argsVar = new VariableDefinition(ModuleDefinition.ImportReference(argsType));
        var exceptionVar = new VariableDefinition(exceptionType);
        VariableDefinition resultVar = returnsValue ? new VariableDefinition(method.ReturnType) : null;
        body.Variables.Add(argsVar);
        body.Variables.Add(exceptionVar);
        if (resultVar != null)
            body.Variables.Add(resultVar);
        var aspectVars = aspects.Select(a => new VariableDefinition(ModuleDefinition.ImportReference(a.Attribute.AttributeType))).ToList();
        foreach (VariableDefinition v in aspectVars)
            body.Variables.Add(v);

        // Epilogue: args.ReturnValue = result; OnExit (reverse order); return result.
        var epilogue = new List<Instruction>();
        if (returnsValue)
        {
            epilogue.Add(Instruction.Create(OpCodes.Ldloc, argsVar));
            epilogue.Add(Instruction.Create(OpCodes.Ldloc, resultVar));
            if (NeedsBox(method.ReturnType))
                epilogue.Add(Instruction.Create(OpCodes.Box, method.ReturnType));
            epilogue.Add(Instruction.Create(OpCodes.Callvirt, setReturnValue));
        }
        for (int i = aspectVars.Count - 1; i >= 0; i--)
        {
            epilogue.Add(Instruction.Create(OpCodes.Ldloc, aspectVars[i]));
            epilogue.Add(Instruction.Create(OpCodes.Ldloc, argsVar));
            epilogue.Add(Instruction.Create(OpCodes.Callvirt, onExit));
        }
        if (returnsValue)
            epilogue.Add(Instruction.Create(OpCodes.Ldloc, resultVar));
        epilogue.Add(Instruction.Create(OpCodes.Ret));
        Instruction epilogueStart = epilogue[0];

        // Each return of the original body stores its value and leaves the try block.
        foreach (Instruction instruction in body.Instructions.ToList())
        {
            if (instruction.OpCode != OpCodes.Ret)
                continue;
            if (returnsValue)
            {
                instruction.OpCode = OpCodes.Stloc;
                instruction.Operand = resultVar;
                il.InsertAfter(instruction, Instruction.Create(OpCodes.Leave, epilogueStart));
            }
            else
            {
                instruction.OpCode = OpCodes.Leave;
                instruction.Operand = epilogueStart;
            }
        }

        Instruction tryStart = body.Instructions[0];

        // Prologue: build the args and the aspects, then OnEntry (declaration order).
        var prologue = new List<Instruction>
        {
            Instruction.Create(OpCodes.Newobj, argsCtor),
            Instruction.Create(OpCodes.Stloc, argsVar),
        };
        TypeReference selfType = SelfType(method.DeclaringType);
        if (!method.IsStatic)
        {
            prologue.Add(Instruction.Create(OpCodes.Ldloc, argsVar));
            prologue.Add(Instruction.Create(OpCodes.Ldarg_0));
            if (method.DeclaringType.IsValueType)
            {
                prologue.Add(Instruction.Create(OpCodes.Ldobj, selfType));
                prologue.Add(Instruction.Create(OpCodes.Box, selfType));
            }
            prologue.Add(Instruction.Create(OpCodes.Callvirt, setInstance));
        }
        prologue.Add(Instruction.Create(OpCodes.Ldloc, argsVar));
        prologue.Add(Instruction.Create(OpCodes.Ldtoken, SelfReference(method, selfType)));
        prologue.Add(Instruction.Create(OpCodes.Ldtoken, selfType));
        prologue.Add(Instruction.Create(OpCodes.Call, getMethodFromHandle));
        prologue.Add(Instruction.Create(OpCodes.Callvirt, setMethod));

        prologue.Add(Instruction.Create(OpCodes.Ldloc, argsVar));
        prologue.Add(Instruction.Create(OpCodes.Ldc_I4, method.Parameters.Count));
        prologue.Add(Instruction.Create(OpCodes.Newarr, objectType));
        foreach (ParameterDefinition parameter in method.Parameters)
        {
            prologue.Add(Instruction.Create(OpCodes.Dup));
            prologue.Add(Instruction.Create(OpCodes.Ldc_I4, parameter.Index));
            prologue.Add(Instruction.Create(OpCodes.Ldarg, parameter));
            TypeReference valueType = parameter.ParameterType;
            if (valueType is ByReferenceType byRef)
            {
                valueType = byRef.ElementType;
                prologue.Add(Instruction.Create(OpCodes.Ldobj, valueType));
            }
            if (NeedsBox(valueType))
                prologue.Add(Instruction.Create(OpCodes.Box, valueType));
            prologue.Add(Instruction.Create(OpCodes.Stelem_Ref));
        }
        prologue.Add(Instruction.Create(OpCodes.Callvirt, setArguments));

        for (int i = 0; i < aspects.Count; i++)
        {
            EmitNewAspect(prologue, aspects[i].Attribute, method);
            prologue.Add(Instruction.Create(OpCodes.Stloc, aspectVars[i]));
        }
        for (int i = 0; i < aspects.Count; i++)
        {
            prologue.Add(Instruction.Create(OpCodes.Ldloc, aspectVars[i]));
            prologue.Add(Instruction.Create(OpCodes.Ldloc, argsVar));
            prologue.Add(Instruction.Create(OpCodes.Callvirt, onEntry));
        }
        foreach (Instruction instruction in prologue)
            il.InsertBefore(tryStart, instruction);

        // catch (Exception e) { args.Exception = e; OnException (reverse order); throw; }
        var handler = new List<Instruction>
        {
            Instruction.Create(OpCodes.Stloc, exceptionVar),
            Instruction.Create(OpCodes.Ldloc, argsVar),
            Instruction.Create(OpCodes.Ldloc, exceptionVar),
            Instruction.Create(OpCodes.Callvirt, setException),
        };
        for (int i = aspectVars.Count - 1; i >= 0; i--)
        {
            handler.Add(Instruction.Create(OpCodes.Ldloc, aspectVars[i]));
            handler.Add(Instruction.Create(OpCodes.Ldloc, argsVar));
            handler.Add(Instruction.Create(OpCodes.Callvirt, onException));
        }
        handler.Add(Instruction.Create(OpCodes.Rethrow));
        foreach (Instruction instruction in handler)
            il.Append(instruction);
        foreach (Instruction instruction in epilogue)
            il.Append(instruction);

        body.ExceptionHandlers.Add(new ExceptionHandler(ExceptionHandlerType.Catch)
        {
            TryStart = tryStart,
            TryEnd = handler[0],
            HandlerStart = handler[0],
            HandlerEnd = epilogueStart,
            CatchType = exceptionType,
        });

        body.OptimizeMacros();
    }

    // new TheAspect(ctor args) with its named properties and fields set; leaves it on the stack.
    void EmitNewAspect(List<Instruction> il, CustomAttribute attribute, MethodDefinition method)
    {
        foreach (CustomAttributeArgument argument in attribute.ConstructorArguments)
            EmitConstant(il, argument, method);
        il.Add(Instruction.Create(OpCodes.Newobj, ModuleDefinition.ImportReference(attribute.Constructor)));

        TypeDefinition aspectType = attribute.AttributeType.Resolve();
        foreach (CustomAttributeNamedArgument named in attribute.Properties)
        {
            PropertyDefinition property = Hierarchy(aspectType).SelectMany(t => t.Properties).First(p => p.Name == named.Name);
            il.Add(Instruction.Create(OpCodes.Dup));
            EmitConstant(il, named.Argument, method);
            il.Add(Instruction.Create(OpCodes.Callvirt, ModuleDefinition.ImportReference(property.SetMethod)));
        }
        foreach (CustomAttributeNamedArgument named in attribute.Fields)
        {
            FieldDefinition field = Hierarchy(aspectType).SelectMany(t => t.Fields).First(f => f.Name == named.Name);
            il.Add(Instruction.Create(OpCodes.Dup));
            EmitConstant(il, named.Argument, method);
            il.Add(Instruction.Create(OpCodes.Stfld, ModuleDefinition.ImportReference(field)));
        }
    }

    void EmitConstant(List<Instruction> il, CustomAttributeArgument argument, MethodDefinition method)
    {
        object value = argument.Value;
        if (value is CustomAttributeArgument boxed)
        {
            // An argument passed to an object parameter: its own type, boxed.
            EmitConstant(il, boxed, method);
            if (boxed.Type.IsValueType)
                il.Add(Instruction.Create(OpCodes.Box, ModuleDefinition.ImportReference(boxed.Type)));
            return;
        }
        if (value == null)
        {
            il.Add(Instruction.Create(OpCodes.Ldnull));
            return;
        }
        switch (value)
        {
            case string s:
                il.Add(Instruction.Create(OpCodes.Ldstr, s));
                return;
            case bool b:
                il.Add(Instruction.Create(OpCodes.Ldc_I4, b ? 1 : 0));
                return;
            case char c:
                il.Add(Instruction.Create(OpCodes.Ldc_I4, (int)c));
                return;
            case sbyte _:
            case byte _:
            case short _:
            case ushort _:
            case int _:
                il.Add(Instruction.Create(OpCodes.Ldc_I4, Convert.ToInt32(value)));
                return;
            case uint u:
                il.Add(Instruction.Create(OpCodes.Ldc_I4, unchecked((int)u)));
                return;
            case long l:
                il.Add(Instruction.Create(OpCodes.Ldc_I8, l));
                return;
            case ulong ul:
                il.Add(Instruction.Create(OpCodes.Ldc_I8, unchecked((long)ul)));
                return;
            case float f:
                il.Add(Instruction.Create(OpCodes.Ldc_R4, f));
                return;
            case double d:
                il.Add(Instruction.Create(OpCodes.Ldc_R8, d));
                return;
            case TypeReference typeValue:
                MethodDefinition getTypeFromHandle = FindTypeDefinition("System.Type").Methods.First(m => m.Name == "GetTypeFromHandle");
                il.Add(Instruction.Create(OpCodes.Ldtoken, ModuleDefinition.ImportReference(typeValue)));
                il.Add(Instruction.Create(OpCodes.Call, ModuleDefinition.ImportReference(getTypeFromHandle)));
                return;
        }
        throw new WeavingException($"MethodBoundaryAspect stand-in: aspect argument of type {argument.Type.FullName} is not supported ({method.FullName}).");
    }

    static IEnumerable<TypeDefinition> Hierarchy(TypeDefinition type)
    {
        for (; type != null; type = type.BaseType?.Resolve())
            yield return type;
    }

    MethodReference Import(TypeDefinition type, string name) =>
        ModuleDefinition.ImportReference(type.Methods.First(m => m.Name == name && m.Parameters.Count == 1));

    MethodReference ImportSetter(TypeDefinition type, string property) =>
        ModuleDefinition.ImportReference(type.Properties.First(p => p.Name == property).SetMethod);

    static bool NeedsBox(TypeReference type) => type.IsValueType || type.IsGenericParameter;

    // The declaring type as seen from inside itself (Foo<T> rather than the open Foo`1).
    static TypeReference SelfType(TypeDefinition type) =>
        type.HasGenericParameters ? type.MakeGenericInstanceType(type.GenericParameters.ToArray()) : (TypeReference)type;

    static MethodReference SelfReference(MethodDefinition method, TypeReference selfType)
    {
        if (selfType == method.DeclaringType)
            return method;
        var reference = new MethodReference(method.Name, method.ReturnType, selfType)
        {
            HasThis = method.HasThis,
            ExplicitThis = method.ExplicitThis,
            CallingConvention = method.CallingConvention,
        };
        foreach (ParameterDefinition parameter in method.Parameters)
            reference.Parameters.Add(new ParameterDefinition(parameter.ParameterType));
        foreach (GenericParameter parameter in method.GenericParameters)
            reference.GenericParameters.Add(new GenericParameter(parameter.Name, reference));
        return reference;
    }
}
