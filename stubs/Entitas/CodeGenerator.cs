// Replacement for the Entitas code generator's attributes, which mark the components it generates for.
using System;

namespace Entitas.CodeGenerator;

public class PoolAttribute : Attribute { public PoolAttribute(string poolName) { } }
public class SingleEntityAttribute : Attribute { }
public class CustomPrefixAttribute : Attribute { public CustomPrefixAttribute(string prefix) { } }
