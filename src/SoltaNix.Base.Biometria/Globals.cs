using System;

namespace SoltaNix.Base.Biometria
{
    /// <summary>
    /// Resultado da captura, preenchido pelo formulário e lido pela API local.
    /// </summary>
    public static class Globals
    {
        public static bool _ISCADASTRADO;
        public static string _DEDO_SELECIONADO;
        public static int _ID_DEDO_SELECIONADO;
        public static string _TEMPLATE;
        public static string _WSQ;
        public static Guid _REQUEST;
    }
}
