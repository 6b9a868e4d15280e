{%rendertemplate global::TheTemplateClass.Header Title = "The template class"/}{%rendertemplate global::TheTemplateClass.Body/}
