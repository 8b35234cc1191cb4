using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Settings;
using DryIoc;
using Xunit;

namespace Spotlight.Tests.UiPrograms
{
    /// <summary>
    /// The main window shows a page through UI.Common's ViewResolver: view model XViewModel gets the view
    /// X, a UserControl registered as itself (by its [ExportEx] or [Export] without another contract,
    /// or by its module's Register&lt;X&gt;), found by its short name among all such views. Read from the
    /// built assemblies' metadata, as WPF does not run here.
    /// </summary>
    [Collection(UiAssemblyTypesCollection.Name)]
    public class PageViewTests
    {
        [Fact]
        public void EveryPageTheUiNavigatesTo_HasItsViewRegisteredAsItself_UnderAUniqueName()
        {
            var modules = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "UI.*.dll")
                .Concat(new[] { "Spotlight.Core.Ui.dll", "Dalrotia.Spotlight.UI.Application.exe" }
                    .Select(file => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)))
                .Select(file => new PEReader(ImmutableArray.Create(File.ReadAllBytes(file))))
                .ToList();
            var readers = modules.Select(pe => pe.GetMetadataReader()).ToList();
            var definitions = readers.SelectMany(reader => reader.TypeDefinitions.Select(handle => (reader, handle)))
                .GroupBy(type => FullName(type.reader, type.handle))
                .ToDictionary(group => group.Key, group => group.First());
            var calls = modules.SelectMany(GenericCalls).ToList();
            var registeredByModules = calls.Where(call => call.method == "Register" || call.method == "RegisterSingleton").Select(call => call.typeArgument);

            var views = definitions.Values
                .Where(type => DerivesFrom(type, "System.Windows.Controls.UserControl", definitions))
                .Where(type => IsExportedAsItself(type.reader, type.handle)
                               || registeredByModules.Contains(type.reader.GetString(type.reader.GetTypeDefinition(type.handle).Name)))
                .Select(type => type.reader.GetString(type.reader.GetTypeDefinition(type.handle).Name))
                .ToList();
            // The navigation service's NavigateTo<T>, and the tile commands' INavigationCommandFactory.Create<T>, which calls it.
            var pages = calls.Where(call => call.method == "NavigateTo" || call.method == "Create" && call.parent == "INavigationCommandFactory")
                .Select(call => call.typeArgument)
                .Distinct()
                .ToList();
            // And the pages shown by key: each view model that carries its [Navigation] (a bundle's dashboard), and the
            // settings shell's page of key K, KSettings, for each page that no other page stands under.
            var container = MainWindowCompositionTests.MainWindowContainer();
            pages.AddRange(container.GetServiceRegistrations().Select(r => r.ImplementationType)
                .Where(type => type?.GetCustomAttribute<NavigationAttribute>() != null).Select(type => type.Name));
            var settings = container.ResolveMany<ISettingsPageInfo>().ToList();
            pages.AddRange(settings.Where(page => settings.All(other => other.ParentKey != page.Key)).Select(page => page.Key + "SettingsViewModel"));

            Assert.Contains("FirewallProxyViewModel", pages);
            Assert.Empty(views.GroupBy(name => name).Where(group => group.Count() > 1).Select(group => group.Key));
            Assert.Empty(pages.Where(page => !views.Contains(page.Substring(0, page.Length - "ViewModel".Length))));
        }

        /// <summary>
        /// The XAML of a view (x:Class) is loaded by its InitializeComponent, which one of its
        /// constructors calls: a view that a data template makes has no other.
        /// </summary>
        [Fact]
        public void EveryViewWithXaml_LoadsItInAConstructor()
        {
            var notLoaded = from file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "UI.*.dll")
                            let module = new PEReader(ImmutableArray.Create(File.ReadAllBytes(file)))
                            let reader = module.GetMetadataReader()
                            from type in reader.TypeDefinitions.Select(reader.GetTypeDefinition)
                            let load = type.GetMethods().FirstOrDefault(m => reader.GetString(reader.GetMethodDefinition(m).Name) == "InitializeComponent")
                            where !load.IsNil && !type.GetMethods().Select(reader.GetMethodDefinition)
                                .Any(m => reader.GetString(m.Name) == ".ctor" && MethodCalls(module, m).Contains(MetadataTokens.GetToken(load)))
                            select reader.GetString(type.Name);

            Assert.Empty(notLoaded);
        }

        /// <summary>The tokens of the methods that a method body calls.</summary>
        private static IEnumerable<int> MethodCalls(PEReader module, MethodDefinition method)
        {
            var il = module.GetMethodBody(method.RelativeVirtualAddress).GetILReader();
            while (il.RemainingBytes > 0)
            {
                var value = (short)il.ReadByte();
                var code = value == 0xFE ? OpCodesByValue[unchecked((short)(0xFE00 | il.ReadByte()))] : OpCodesByValue[value];
                if (code.OperandType == OperandType.InlineSwitch)
                {
                    var count = il.ReadInt32();
                    il.Offset += 4 * count;
                }
                else if (code.OperandType == OperandType.InlineMethod)
                {
                    yield return il.ReadInt32();
                }
                else
                {
                    il.Offset += OperandSize(code.OperandType);
                }
            }
        }

        /// <summary>
        /// Each call of a generic method of another assembly with one type argument that is not a
        /// generic parameter: the method, the short name of its type and the short name of the argument.
        /// </summary>
        private static IEnumerable<(string method, string parent, string typeArgument)> GenericCalls(PEReader module)
        {
            var reader = module.GetMetadataReader();
            foreach (var token in reader.MethodDefinitions.Select(reader.GetMethodDefinition).Where(m => m.RelativeVirtualAddress != 0)
                         .SelectMany(method => MethodCalls(module, method)).Where(token => token >> 24 == (int)TableIndex.MethodSpec))
            {
                var spec = reader.GetMethodSpecification(MetadataTokens.MethodSpecificationHandle(token & 0xFFFFFF));
                if (spec.Method.Kind != HandleKind.MemberReference)
                {
                    continue;
                }

                var member = reader.GetMemberReference((MemberReferenceHandle)spec.Method);
                var parent = member.Parent.Kind == HandleKind.TypeReference
                    ? reader.GetString(reader.GetTypeReference((TypeReferenceHandle)member.Parent).Name)
                    : null;
                var typeArguments = spec.DecodeSignature(new TypeNames(), null);
                if (typeArguments.Length == 1 && typeArguments[0] != null)
                {
                    yield return (reader.GetString(member.Name), parent, typeArguments[0]);
                }
            }
        }

        /// <summary>Each instruction of a method body (reflection's view): its op code, the body and the offset of its operand.</summary>
        internal static IEnumerable<(OpCode Code, byte[] Il, int Operand)> Instructions(MethodInfo method)
        {
            var il = method.GetMethodBody()?.GetILAsByteArray() ?? new byte[0];
            for (var offset = 0; offset < il.Length;)
            {
                var code = il[offset] == 0xFE ? OpCodesByValue[unchecked((short)(0xFE00 | il[offset + 1]))] : OpCodesByValue[il[offset]];
                offset += code.Size;
                yield return (code, il, offset);
                offset += code.OperandType == OperandType.InlineSwitch ? 4 + 4 * BitConverter.ToInt32(il, offset) : OperandSize(code.OperandType);
            }
        }

        private static readonly Dictionary<short, OpCode> OpCodesByValue = typeof(OpCodes).GetFields()
            .Select(field => (OpCode)field.GetValue(null))
            .ToDictionary(code => code.Value);

        private static int OperandSize(OperandType type)
        {
            switch (type)
            {
                case OperandType.InlineNone: return 0;
                case OperandType.ShortInlineBrTarget:
                case OperandType.ShortInlineI:
                case OperandType.ShortInlineVar: return 1;
                case OperandType.InlineVar: return 2;
                case OperandType.InlineI8:
                case OperandType.InlineR: return 8;
                default: return 4;
            }
        }

        private static bool IsExportedAsItself(MetadataReader reader, TypeDefinitionHandle handle)
        {
            var self = FullName(reader, handle);
            return reader.GetTypeDefinition(handle).GetCustomAttributes()
                .Select(reader.GetCustomAttribute)
                .Where(attribute => AttributeName(reader, attribute) == "DryIocAttributes.ExportExAttribute"
                                    || AttributeName(reader, attribute) == "System.ComponentModel.Composition.ExportAttribute")
                .Any(attribute => attribute.DecodeValue(new TypeNames()).FixedArguments
                    .All(argument => argument.Type != "System.Type" || argument.Value == null || ((string)argument.Value).Split(',')[0] == self));
        }

        private static string AttributeName(MetadataReader reader, CustomAttribute attribute)
        {
            var parent = attribute.Constructor.Kind == HandleKind.MemberReference
                ? reader.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent
                : reader.GetMethodDefinition((MethodDefinitionHandle)attribute.Constructor).GetDeclaringType();
            return parent.Kind == HandleKind.TypeReference ? FullName(reader, (TypeReferenceHandle)parent) : FullName(reader, (TypeDefinitionHandle)parent);
        }

        /// <summary>Follows the base types by name through the UI assemblies, up to a type outside them.</summary>
        private static bool DerivesFrom((MetadataReader reader, TypeDefinitionHandle handle) type, string baseName,
            IDictionary<string, (MetadataReader reader, TypeDefinitionHandle handle)> definitions)
        {
            while (true)
            {
                var baseType = type.reader.GetTypeDefinition(type.handle).BaseType;
                string name;
                switch (baseType.Kind)
                {
                    case HandleKind.TypeDefinition when !baseType.IsNil: name = FullName(type.reader, (TypeDefinitionHandle)baseType); break;
                    case HandleKind.TypeReference: name = FullName(type.reader, (TypeReferenceHandle)baseType); break;
                    default: return false;
                }

                if (name == baseName)
                {
                    return true;
                }

                if (!definitions.TryGetValue(name, out type))
                {
                    return false;
                }
            }
        }

        private static string FullName(MetadataReader reader, TypeDefinitionHandle handle)
        {
            var type = reader.GetTypeDefinition(handle);
            return type.IsNested
                ? FullName(reader, type.GetDeclaringType()) + "+" + reader.GetString(type.Name)
                : reader.GetString(type.Namespace) + "." + reader.GetString(type.Name);
        }

        private static string FullName(MetadataReader reader, TypeReferenceHandle handle)
        {
            var type = reader.GetTypeReference(handle);
            return reader.GetString(type.Namespace) + "." + reader.GetString(type.Name);
        }

        /// <summary>
        /// Names of the types in signatures and attribute blobs: the short name of a type argument,
        /// null for a generic parameter; the full name where an attribute argument is a type.
        /// </summary>
        private sealed class TypeNames : ISignatureTypeProvider<string, object>, ICustomAttributeTypeProvider<string>
        {
            public string GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) =>
                reader.GetString(reader.GetTypeDefinition(handle).Name);
            public string GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind) =>
                FullName(reader, handle) == "System.Type" ? "System.Type" : reader.GetString(reader.GetTypeReference(handle).Name);
            public string GetGenericMethodParameter(object genericContext, int index) => null;
            public string GetGenericTypeParameter(object genericContext, int index) => null;
            public string GetPrimitiveType(PrimitiveTypeCode typeCode) => typeCode.ToString();
            public string GetSystemType() => "System.Type";
            public bool IsSystemType(string type) => type == "System.Type";
            public string GetTypeFromSerializedName(string name) => name;
            public PrimitiveTypeCode GetUnderlyingEnumType(string type) => PrimitiveTypeCode.Int32;
            public string GetSZArrayType(string elementType) => elementType + "[]";
            public string GetGenericInstantiation(string genericType, ImmutableArray<string> typeArguments) => genericType;
            public string GetArrayType(string elementType, ArrayShape shape) => elementType + "[]";
            public string GetByReferenceType(string elementType) => elementType;
            public string GetPointerType(string elementType) => elementType;
            public string GetPinnedType(string elementType) => elementType;
            public string GetFunctionPointerType(MethodSignature<string> signature) => null;
            public string GetModifiedType(string modifier, string unmodifiedType, bool isRequired) => unmodifiedType;
            public string GetTypeFromSpecification(MetadataReader reader, object genericContext, TypeSpecificationHandle handle, byte rawTypeKind) => null;
        }
    }
}
