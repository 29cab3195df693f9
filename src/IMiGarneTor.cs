    public interface IMiGarneTor   
    {

        /// <summary>
        /// Implementations receive all their input as a single string.
        /// </summary>
        void Metodo(string parametros);

    }
